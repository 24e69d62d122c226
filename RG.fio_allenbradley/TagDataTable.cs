/*
 * Lists three tag data table kinds: Other (0), Input (1) and Output (2).
 */
namespace RG.fio_allenbradley
{
    #region FIO_Program

    public enum TagDataTable
    {
        Other,
        Input,
        Output,
    }
    #endregion
}
