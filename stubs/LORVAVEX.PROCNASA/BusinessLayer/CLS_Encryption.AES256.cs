// Stand-in for LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption of the maker's framework (whole-file form): the maker's
// file cipher is not known; a whole file is deciphered with this stand-in's own cipher (Decrypt).
namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static partial class CLS_Encryption
    {
        public static string AES256_Decrypt(string Text) => Decrypt(Text);
    }
}
