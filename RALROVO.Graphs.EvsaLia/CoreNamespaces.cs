// The template model imports these namespaces of RALROVO.Core but uses none of their types.
namespace RALROVO.Core.Cloning
{
}

namespace RALROVO.Core.TimeAndDate
{
}
