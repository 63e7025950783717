namespace Quaneno.Qlcd.Image.Model.EncodeConfig.Ny8L
{
    using Quaneno.Qlcd.Image.Enum;
    using Quaneno.Qlcd.Image.Model.Image;
    using Quaneno.Qlcd.Image.Model.Sentence.Ny8L;
    using System.Collections.Generic;

    /// <summary>
    /// Everything needed to encode a script for the matrix: the starting COM and segment numbers,
    /// the axis directions, the picture assets, the intro sentences and the play list.
    /// </summary>
    public class Ny8LMatrixConfig
    {
        /// <summary>
        /// COM Port起始編碼
        /// </summary>
        public int ComIndex { get; set; }

        /// <summary>
        /// Segment Port 起始編碼
        /// </summary>
        public int SegIndex { get; set; }

        /// <summary>
        /// 圖片素材資料
        /// </summary>
        public List<ImageSourceData> ImageSorce { get; set; }

        /// <summary>
        /// 片頭資料
        /// </summary>
        public List<Ny8LSentence> Sentence { get; set; }

        /// <summary>
        /// 劇本
        /// </summary>
        public List<Ny8LSentence> PlayList { get; set; }

        /// <summary>
        /// COM軸向
        /// </summary>
        public DirectionType ComDirection { get; set; }

        /// <summary>
        /// Seg軸向
        /// </summary>
        public DirectionType SegDirection { get; set; }
    }
}
