/*
 * Value type bundling a file name, a FileStream and an integer id.
 */
namespace BelriTia {
    public struct SemaDesc
    {
        public string fn;
        public System.IO.FileStream fs;
        public int id;
    }

}
