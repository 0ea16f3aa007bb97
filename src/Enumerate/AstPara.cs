namespace GarveVik.Biz.SysManage.Enumerate
{
    /// <summary>
    /// 系统参数
    /// </summary>
    public enum AstPara
    {

        /// <summary>
        /// Values are set explicitly; keep existing numbers fixed when adding entries.
        /// </summary>
        WebAssetServerSite=0,   //服务器网址(配置发放用)
        资产配置 = 1,
        资产出租出借 = 2,
        资产处置 = 3,

        定编数控制 = 4,             //是否控制定编数
        定编金额控制 = 5            //是否控制定编金额


    }
}
