// Namespace that src/ imports (using CommandData;) but takes no type from; declared so the import resolves.
namespace CommandData
{
}
