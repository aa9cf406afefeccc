// Stand-in for namespaces the game imports but uses nothing from (MyBox, ZenvaVo, PickBack,
// RotaryHeart.Lib.SerializableDictionary): empty declarations so that the `using` lines compile.
namespace MyBox
{
    internal static class NamespaceMarker
    {
    }
}

namespace ZenvaVo
{
    internal static class NamespaceMarker
    {
    }
}

namespace PickBack
{
    internal static class NamespaceMarker
    {
    }
}

namespace RotaryHeart.Lib.SerializableDictionary
{
    internal static class NamespaceMarker
    {
    }
}
