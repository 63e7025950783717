/*
 * Encoded output held as two string lists: header strings and source strings.
 */
namespace Quaneno.Qlcd.Image.Model.EncodeData
{
    using System.Collections.Generic;

    public class Ny8LMartixAsmData : IEncodeData
    {
        public List<string> HeaderString { get; set; }
        public List<string> SourceString { get; set; }
    }
}
