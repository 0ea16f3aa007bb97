/*
 * Lists the kinds of system code tables; members take implicit values from zero, in declaration
 * order.
 */
namespace GarveVik.Biz.SysManage.Enumerate
{
    public enum EnumSysCodeTableType
    {
        财务隶属关系,
        单位基本性质,
        单位类型,
        单位预算类别,
        单位执行会计制度,
        人员岗位,
        人员级别,
        行政隶属关系,
        行政区划,
        预算级次
    }
}
