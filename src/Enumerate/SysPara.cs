/*
 * Holds system parameter keys, with each member given an explicit integer value.
 */
namespace GarveVik.Biz.SysManage.Enumerate
{
    public enum SysPara
    {
        SysIsYearControl=0  //系统是否进行年度数据控制
    }
}
