/*
 * Internal class with no state, whose only member is an empty public constructor.
 */
namespace GarveVik.Biz.SysManage.Methods
{
    class Permissions
    {
        public Permissions()
        {
        }
    }
}
