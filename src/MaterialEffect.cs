// Namespace that src/ imports (using MaterialEffect;) but takes no type from; declared so the import resolves.
namespace MaterialEffect
{
}
