namespace RALSARO.ComDrvS7V6_Net
{
    /// <summary>
    /// Byte-backed so each member fits one request byte; values 0x01 to 0x07 are consecutive, and 0
    /// names no block kind, so an unset value matches no member.
    /// </summary>
    public enum ComDrvS7_BlockType : byte
    {
        /// <summary>
        /// OBブロック
        /// </summary>
        OB_Block = 0x01,
        /// <summary>
        /// FCブロック
        /// </summary>
        FC_Block = 0x02,
        /// <summary>
        /// FBブロック
        /// </summary>
        FB_Block = 0x03,
        /// <summary>
        /// DBブロック
        /// </summary>
        DB_Block = 0x04,
        /// <summary>
        /// SDBブロック
        /// </summary>
        SDB_Block = 0x05,
        /// <summary>
        /// SFBブロック
        /// </summary>
        SFB_Block = 0x06,
        /// <summary>
        /// SFCブロック
        /// </summary>
        SFC_Block = 0x07,
    }
}
