namespace GarveVik.Biz.SysManage.Enumerate
{
    /// <summary>
    /// 子系统分类名
    /// </summary>
    public class SubAppTypeConst
    {
        /// <summary>
        /// 系统管理
        /// </summary>
        public const string GlobalSubSys_sys = "系统管理";
        /// <summary>
        /// 预算管理
        /// </summary>
        public const string GlobalSubSys_bgt = "预算管理";
        /// <summary>
        /// 指标管理
        /// </summary>
        public const string GlobalSubSys_Tgt = "指标管理";
        /// <summary>
        /// 总预算会计
        /// </summary>
        public const string GlobalSubSys_bact = "总预算会计";
        /// <summary>
        /// 国库支付
        /// </summary>
        public const string GlobalSubSys_tas = "国库支付";
        /// <summary>
        /// 政府采购
        /// </summary>
        public const string GlobalSubSys_gpc = "政府采购";
        /// <summary>
        /// 工资管理
        /// </summary>
        public const string GlobalSubSys_wag = "工资管理";
        /// <summary>
        /// 非税管理
        /// </summary>
        public const string GlobalSubSys_ntx = "非税管理";
        /// <summary>
        /// 资产管理
        /// </summary>
        public const string GlobalSubSys_ast = "资产管理";
        /// <summary>
        /// 帐务管理
        /// </summary>
        public const string GlobalSubSys_act = "账务管理";
        /// <summary>
        /// 前台出纳
        /// </summary>
        public const string GlobalSubSys_cas = "前台出纳";
        /// <summary>
        /// 负债管理
        /// </summary>
        public const string GlobalSubSys_dbt = "负债管理";
        /// <summary>
        /// 决策分析
        /// </summary>
        public const string GlobalSubSys_dcs = "决策分析";
    }

    
}
