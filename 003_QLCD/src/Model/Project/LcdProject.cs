/*
 * Groups one project's version info, basic settings, image data, and icon and matrix data as plain
 * settable properties. Nothing is initialized, so every member is null until assigned.
 */
using Q_LCD.Model.Image;
using Q_LCD.Model.SentenceData;
using Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor;
using System.Collections.Generic;
namespace Q_LCD.Model.Project
{
    class LcdProject
    {

        /// <summary>
        /// 版本信息
        /// </summary>
        public ProjectVersionInfo VersionInfo { get; set; }

        /// <summary>
        /// 工程基本信息
        /// </summary>
        public LcdProjectInfo ProjectInfo { get; set; }


        /// <summary>
        /// 图像数据
        /// </summary>
        public List<ImageData> ImageDatas { get; set; }

        public IconSimutlorInfo IconSimutlorInfo { get; set; }

        public MartixInfo MartixInfo { get; set; }
    }
}
