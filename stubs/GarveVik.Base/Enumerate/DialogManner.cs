// Stand-in for the maker's GarveVik.Base.Enumerate.DialogManner: how a dialog saves its row.
namespace GarveVik.Base.Enumerate
{
    public enum DialogManner
    {
        NewDialog,
        EditDialog,
        DirectSave
    }
}
