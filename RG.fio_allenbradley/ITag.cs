using System;

namespace RG.fio_allenbradley
{
    /// <summary>
    /// The driver's own view of a tag from either PLC library, with just the members it uses.
    /// </summary>
    public interface ITag
    {
        string Name
        {
            get;
            set;
        }

        object Value
        {
            get;
            set;
        }

        Type NetType
        {
            get;
        }

        int QualityCode
        {
            get;
        }

        string ErrorString
        {
            get;
        }

        object MyObject
        {
            get;
            set;
        }
    }
}
