/*
 * Declares an empty generic class with no members beyond a default constructor.
 */
namespace RALROVO.AlarmServer.DataModel.View
{
    class BindableCollectionWithDictionary<T>
    {
        public BindableCollectionWithDictionary()
        {
        }
    }
}
