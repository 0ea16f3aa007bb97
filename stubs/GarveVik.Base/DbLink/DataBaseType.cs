// Stand-in for the maker's GarveVik.Base.DbLink.DataBaseType: the database kinds the methods switch on.
namespace GarveVik.Base.DbLink
{
    public enum DataBaseType
    {
        MicrosoftSQLServer,
        Oracle,
        MySQL,
        Informix,
        SybaseAdaptiveServerEnterprise,
        DB2,
        Access
    }
}
