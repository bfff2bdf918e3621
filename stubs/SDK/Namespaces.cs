// Stand-in for the maker's SDK namespaces that the game imports but never uses (ES2Types, LunaFramework, ADFix).
namespace ES2Types
{
    // Only here so that "using ES2Types;" resolves.
    internal static class Placeholder
    {
    }
}

namespace LunaFramework
{
    // Only here so that "using LunaFramework;" resolves.
    internal static class Placeholder
    {
    }
}

namespace ADFix
{
    // Only here so that "using ADFix;" resolves.
    internal static class Placeholder
    {
    }
}
