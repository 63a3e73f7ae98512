// Namespace that src/ imports (using HeroStructs;) but takes no type from; declared so the import resolves.
namespace HeroStructs
{
}
