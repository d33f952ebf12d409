/*
 * Exposes the generated Android resource constants under the ZentaRa namespace by inheritance.
 */
using _Microsoft.Android.Resource.Designer;

namespace ZentaRa;

public class Resource : ResourceConstant
{
    public Resource() : base()
    {
    }
}
