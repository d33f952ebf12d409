namespace ZentaRa;

public static partial class MauiProgram
{
}
