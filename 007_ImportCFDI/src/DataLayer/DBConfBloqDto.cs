namespace ImportCFDI.DataLayer {
    /// <summary>
    /// Rows mapped onto this type must return values in columns named exactly like these
    /// properties: the block and folio are numbers, the block and table names are text.
    /// </summary>
    public class DBConfBloqDto {
        public int CVE_BLOQ { get; set; }
        public string DES_BLOQ { get; set; }
        public int FOL_ACT { get; set; }
        public string TAB_ENC { get; set; }
        public string TAB_DET { get; set; }
    }
}
