namespace ImportCFDI.DataLayer {
    /// <summary>
    /// Rows mapped onto this type must return integer-convertible values in columns named exactly
    /// like these properties.
    /// </summary>
    public class DBConfBloqDto {
        public int CVE_BLOQ { get; set; }
        public int DES_BLOQ { get; set; }
        public int FOL_ACT { get; set; }
        public int TAB_ENC { get; set; }
        public int TAB_DET { get; set; }
    }
}
