// Stand-in for Microsoft.Maui.Controls.Xaml (attributes the code-behind carries): XamlCompilationAttribute,
// XamlCompilationOptions and XamlFilePathAttribute. The XAML itself is compiled by stubs/XamlGenerator.
namespace Microsoft.Maui.Controls.Xaml;

[Flags]
public enum XamlCompilationOptions
{
    Skip = 1 << 0,
    Compile = 1 << 1,
}

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
public sealed class XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) : Attribute
{
    public XamlCompilationOptions XamlCompilationOptions { get; set; } = xamlCompilationOptions;
}

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class XamlFilePathAttribute(string filePath = "") : Attribute
{
    public string FilePath { get; } = filePath;
}
