/*
 * Numbers each sub-application with explicit values from zero to eleven, so stored codes do not
 * depend on member order.
 */
namespace GarveVik.Biz.SysManage.Enumerate
{
    public enum SubAppType
    {
        系统管理 = 0,
        预算管理 = 1,
        指标管理 = 2,
        总预算会计 = 3,
        国库支付 = 4,
        政府采购 = 5,
        工资管理 = 6,
        非税管理 = 7,
        资产管理 = 8,
        账务管理 = 9,
        负债管理 = 10,
        决策分析 = 11
    }
}
