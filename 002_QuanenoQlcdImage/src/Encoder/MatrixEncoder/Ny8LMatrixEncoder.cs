/*
 * Turns a matrix-LCD configuration of sentences, steps, effects and pictures into assembler source
 * and a matching C header, and also holds routines that pack the same tables into raw bytes.
 * EncodeToAsm drives the text path. Each section builder returns its lines, and those given the
 * shared export list append the labels they define, so the call order fixes the export order. The
 * output is a play-list header with offsets, a play-list table, a sentence file table, the
 * sentence step tables, a picture file table and the picture bitmaps. Multi-byte values are split
 * into low and high bytes by shifting and masking, and effect codes pack a control code, a flag
 * bit and direction bits into one byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quaneno.Core;
using Quaneno.Qlcd.Image.Model.EncodeConfig.Ny8L;
using Quaneno.Qlcd.Image.Model.Sentence.Ny8L;
using Quaneno.Qlcd.Image.Model.EncodeData;
using Quaneno.Qlcd.Image.Model.Image;
using Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L;
using Quaneno.Qlcd.Image.Enum;

namespace Quaneno.Qlcd.Image.Encoder.MatrixEncoder
{
    /// <summary>
    /// Holds only constants and a get-only property, so one instance can encode any number of
    /// configurations.
    /// </summary>
    public class Ny8LMatrixEncoder
    {
        /// <summary>
        /// The version is encoded as major times 100 plus minor, so both strings must parse as
        /// integers; 1 and 70 give 170.
        /// </summary>
        private const string FormatVersionMajor = "1";
        private const string FormatVersionMinor = "70";
        /// <summary>
        /// Selects the chip series code placed in the file header; see GetIcSeries.
        /// </summary>
        private const ChipFamily Chip = ChipFamily.QT2121;
        private const string Title = "QLCD";
        private const string PlayList = "QLCD_PLAYLIST";
        private const string PlayListTable = "QLCD_PLAYLIST_TABLE";
        private const string SentenceFileTable = "QLCD_SENTENCE_FILE_TABLE";
        private const string PictureFileTable = "QLCD_PICTURE_FILE_TABLE";
        /// <summary>
        /// Format pattern for sentence labels, filled with the 1-based sentence number, so the
        /// first sentence becomes QLCD_SENTENCE1_TABLE.
        /// </summary>
        private const string SentenceName = "QLCD_SENTENCE{0}_TABLE";
        /// <summary>
        /// Prefix written before every hex literal in the generated assembler text.
        /// </summary>
        private string HexString { get; } = "$";
        /// <summary>
        /// The builders run in this order because each appends to exportList as it goes, and the
        /// .export lines and extern declarations follow that list. The resulting order is play
        /// list, play-list table, sentence file table, each sentence label, picture file table,
        /// then each picture name. The sentence-table and picture-data builders get no list because
        /// the file-table builders have already added their labels.
        /// </summary>
        public IEncodeData EncodeToAsm(Ny8LMatrixConfig ny8Lconfig)
        {
            List<string> exportList = new List<string>();
            var config = ny8Lconfig;
            List<string> playListAsm = PlayListToAsm(config, ref exportList);
            List<string> playTableAsm = PlayListTableToAsmData(config, ref exportList);
            List<string> sentenceFileTableAsm = SentenceFilesTableToAsmData(config, ref exportList);
            List<string> sentenceTableAsm = SenteceTableToAsmData(config);
            List<string> picturesFileTableAsm = PictureFilesTableToAsmData(config, ref exportList);
            List<string> picturesAsm = PicturesToAsmData(config);   
            List<string> sourceString = new List<string>()
            {
                "; -------------------------------------------------------------",
                "; Q-LCD Data Format",
                $"; VERSION: {FormatVersionMajor}.{FormatVersionMinor}",
                "; -------------------------------------------------------------",
                ""
            };
            // Assembler labels carry a leading underscore while the C declarations below use the
            // bare name; the same list feeds both.
            foreach (var data in exportList)
            {
                sourceString.Add($".export _{data}");
            }
            sourceString.Add(string.Empty);
            sourceString.AddRange(SegmentRodata());
            sourceString.Add(string.Empty);
            sourceString.AddRange(playListAsm);
            sourceString.Add(string.Empty);
            sourceString.AddRange(playTableAsm);          
            sourceString.Add(string.Empty);
            sourceString.AddRange(sentenceFileTableAsm);
            sourceString.Add(string.Empty);
            sourceString.AddRange(sentenceTableAsm);
            sourceString.Add(string.Empty);
            sourceString.AddRange(picturesFileTableAsm);
            sourceString.Add(string.Empty);
            sourceString.AddRange(picturesAsm);
            // The header is wrapped in an include guard and declares one uint8_t array for each
            // entry in exportList.
            List<string> headerString = new List<string>()
            {
                "#ifndef LCD_DATA_H_XQUCZOBJ",
                "#define LCD_DATA_H_XQUCZOBJ",
                "",
                "#include <stdint.h>",
                "",
            };
            foreach (var data in exportList)
            {
                headerString.Add($"extern const uint8_t {data}[];");
            }
            headerString.Add("#endif");
            var result = new Ny8LMartixAsmData()
            {
                SourceString = sourceString,
                HeaderString = headerString
            };
            return result;
        }
        /// <summary>
        /// The RODATA segment directive is emitted only when the assembler defines __CA65_NY8L__.
        /// </summary>
        private List<String> SegmentRodata()
        {
            return new List<string>() {
                ".ifdef __CA65_NY8L__",
                ".segment \"RODATA\"",
                ".endif"
            };
        }
        /// <summary>
        /// Emits the top block: the label, six file-information bytes, then three 3-byte offsets,
        /// 15 bytes in all. Each offset is measured from _QLCD_PLAYLIST, so the tables are located
        /// relative to this block's start.
        /// </summary>
        private List<string> PlayListToAsm(Ny8LMatrixConfig config,ref List<string> exportList)
        {
            var label = PlayList;
            var data = $"_{label}:";
            var result = new List<string>()
            {
                "; -------------------------------------------------------------",
                "; PLAY LIST DATA",
                "; -------------------------------------------------------------",
                data,
                FileInformationToAsm(config),
                PlayListTableAddressOffsetToAsm(config),
                SentenceFilesTableAddessOffsetToAsm(config),
                PictureFilesTableAddressoOffsetToAsm(config)
            };
            exportList.Add(label);
            return result;
        }
        /// <summary>
        /// Six bytes in order: chip part number (low, high), format version (low, high), then the
        /// low bytes of ComIndex and SegIndex. With the constants here the first four are
        /// $05,$00,$AA,$00.
        /// </summary>
        private string FileInformationToAsm(Ny8LMatrixConfig config)
        {
            var chip = GetIcPartNumber();
            var version = GetDataFormatVersion();
            var com = config.ComIndex;
            var seg = config.SegIndex;
            var size = GetPanelSize(com, seg);
            return $".BYTE {HexString}{chip[0]:X2},{HexString}{chip[1]:X2},{HexString}{version[0]:X2},{HexString}{version[1]:X2},{HexString}{size[0]:X2},{HexString}{size[1]:X2}";
        }
        /// <summary>
        /// The three offset builders ignore config; they emit assembler expressions whose low, high
        /// and bank bytes the assembler resolves from the label distance.
        /// </summary>
        private string PlayListTableAddressOffsetToAsm(Ny8LMatrixConfig config)
        {
            return ".BYTE .LOBYTE(_QLCD_PLAYLIST_TABLE-_QLCD_PLAYLIST),.HIBYTE(_QLCD_PLAYLIST_TABLE-_QLCD_PLAYLIST),.BANKBYTE(_QLCD_PLAYLIST_TABLE-_QLCD_PLAYLIST)\t;Play List File Table Address offset";
        }
        private string SentenceFilesTableAddessOffsetToAsm(Ny8LMatrixConfig config)
        {
            return ".BYTE .LOBYTE(_QLCD_SENTENCE_FILE_TABLE-_QLCD_PLAYLIST),.HIBYTE(_QLCD_SENTENCE_FILE_TABLE-_QLCD_PLAYLIST),.BANKBYTE(_QLCD_SENTENCE_FILE_TABLE-_QLCD_PLAYLIST)\t  ;Sentence File Table Address offset";
        }
        private string PictureFilesTableAddressoOffsetToAsm(Ny8LMatrixConfig config)
        {
            return ".BYTE .LOBYTE(_QLCD_PICTURE_FILE_TABLE-_QLCD_PLAYLIST),.HIBYTE(_QLCD_PICTURE_FILE_TABLE-_QLCD_PLAYLIST),.BANKBYTE(_QLCD_PICTURE_FILE_TABLE-_QLCD_PLAYLIST)  ;Picture File Table Address offset";
        }
        /// <summary>
        /// Emits one word per play-list entry holding the 1-based position of that sentence in
        /// config.Sentence, then a $FFFF terminator. An entry not found in the sentence list gets
        /// IndexOf -1, plus 1, which is 0. config.PlayList must not be null, since it is enumerated
        /// directly.
        /// </summary>
        private List<string> PlayListTableToAsmData(Ny8LMatrixConfig config,ref List<string> exportList)
        {
            var label = PlayListTable;
            var playList = config.PlayList;
            var sentenceList = config.Sentence;
            var playListAsm = new List<string>();
            foreach (var play in playList)
            {
                var sentenceIndex = sentenceList.IndexOf(play)+1;
                var lb = (byte)((sentenceIndex & 0xff));
                var hb = (byte)((sentenceIndex >> 8) & 0xff);
                // The high byte is printed before the low byte so the literal reads as the plain
                // index; the third sentence gives .WORD $0003.
                var value = $".WORD {HexString}{hb:X2}{lb:X2}";
                playListAsm.Add(value);
            }
            // End marker for the play list; 0xFFFF formatted as four hex digits gives $FFFF.
            playListAsm.Add($".WORD {HexString}{0xFFFF:X4}");
            var result = new List<string>
            {
                "; -------------------------------------------------------------",
                "; PLAY LIST TABLE",
                "; -------------------------------------------------------------"
            };
            result.Add($"_{label}:");
            result.AddRange(playListAsm);
            exportList.Add(label);
            return result;
        }
        /// <summary>
        /// Emits one 3-byte pointer per sentence: the low and high byte of the sentence label plus
        /// 3, and that address divided by $4000 as a bank number. The +3 skips the 3-byte
        /// picture-table offset that starts each sentence block, so the pointer lands on the first
        /// step.
        /// </summary>
        private List<string> SentenceFilesTableToAsmData(Ny8LMatrixConfig config, ref List<string> exportList)
        {
            // The count is taken before any sentence labels are added, so the table label can
            // later be inserted ahead of them and the table precedes its entries in the export
            // order.
            var currentExportFileIndex = exportList.Count;
            var label = SentenceFileTable;
            var sentenceList = config.Sentence;
            var tableData = new List<string>();
            for(var index=0;index< sentenceList.Count; index++)
            {
                var sentenceIndex = index + 1;
                var sentenceLabel = string.Format(SentenceName, sentenceIndex);
                var tableValue = $".BYTE .LOBYTE(_{sentenceLabel}+3),.HIBYTE((_{sentenceLabel}+3)),.LOBYTE((_{sentenceLabel}+3)/{HexString}4000)";
                tableData.Add(tableValue);
                exportList.Add(sentenceLabel);
            }
            var result = new List<string>
            {
                "; -------------------------------------------------------------",
                "; SENTENCE FILE TABLE",
                "; -------------------------------------------------------------"
            };
            result.Add($"_{label}:");
            result.AddRange(tableData);
            exportList.Insert(currentExportFileIndex,label);
            return result;
        }
        /// <summary>
        /// Emits one block per sentence: its label, a 3-byte offset from that label to the picture
        /// file table, one line of four words per step, then the end-code line. Each step is 8
        /// bytes: picture number, effect word, duration word and point word.
        /// </summary>
        private List<string> SenteceTableToAsmData(Ny8LMatrixConfig config)
        {
            var label = PictureFileTable;
            var result = new List<string>();
            var imageList = config.ImageSorce;
            var sentenceList = config.Sentence;
            var opton = config;
            // No sentence list means no blocks at all.
            if (sentenceList == null)
            {
                return result;
            }
            // If any step uses an effect other than a delay and there is no picture list, nothing
            // is emitted, since picture numbers are resolved against that list.
            if (sentenceList.Any(data => data.Steps.Any(step => !(step.EffectSetting is DelayEffect))) && imageList == null)
            {
                return result;
            }
            var endCode = GetSenteceTableAsmEndCode();
            foreach (var sentence in sentenceList)
            {
                var steps = sentence.Steps;
                var sentenceAsm = new List<string>();
                // Sentence numbers are 1-based and match the labels created in
                // SentenceFilesTableToAsmData, because both walk the same list in order.
                var sentenceIndex = sentenceList.IndexOf(sentence) + 1;
                sentenceAsm.Add("; -------------------------------------------------------------");
                sentenceAsm.Add($"; SENTENCE{sentenceIndex}");
                sentenceAsm.Add("; -------------------------------------------------------------");
                var sentenceLabel = string.Format(SentenceName,sentenceIndex);
                sentenceAsm.Add($"_{sentenceLabel}:");
                var tableValue = $".BYTE .LOBYTE(_{label}-_{sentenceLabel}),.HIBYTE(_{label}-_{sentenceLabel}),.BANKBYTE(_{label}-_{sentenceLabel})  ;Picture FileTable Address offset";
                sentenceAsm.Add(tableValue);
                foreach (var step in steps)
                {
                    var effect = step.EffectSetting;
                    var imageData = step.Picture;
                    // Picture number 0 means no picture; otherwise it is the 1-based position in
                    // ImageSorce, matching the picture file table numbering.
                    var imageIndex = imageData == null ? 0 : imageList.IndexOf(imageData) + 1;
                    var pictureNumber = GetStepPictureNumberByte(imageIndex);
                    var effectData = GetEffectByte(step, opton);
                    var durection = GetStepDurectionByte(step, opton);
                    var point = GetStepPointByte(effect);
                    // Each word is printed high byte first. For the point word that puts X in the
                    // high byte and Y in the low byte, because GetStepPointByte returns Y first;
                    // X=3, Y=5 gives $0305.
                    var value = $".WORD {HexString}{pictureNumber[1]:X2}{pictureNumber[0]:X2},{HexString}{effectData[1]:X2}{effectData[0]:X2},{HexString}{durection[1]:X2}{durection[0]:X2},{HexString}{point[1]:X2}{point[0]:X2}";
                    sentenceAsm.Add(value);
                }
                result.AddRange(sentenceAsm);
                // Every sentence block ends with its own end code.
                result.Add(endCode);
                result.Add(string.Empty);
            }
            return result;
        }
        /// <summary>
        /// Pairs the end-code bytes into words, each printed high byte then low byte with commas
        /// between, giving .WORD $FFFF,$0000,$0000,$0000. The byte list must have an even count,
        /// since index+1 is read for each pair.
        /// </summary>
        private string GetSenteceTableAsmEndCode()
        {
            var list = GetSenteceTableEndCode();
            var data = new List<string>() { ".WORD " };
            for (var index = 0; index < list.Count; index += 2)
            {
                var value = $"{HexString}{list[index + 1]:X2}{list[index]:X2}";
                data.Add(value);
                if(index+2 < list.Count)
                {
                    data.Add(",");
                }
            }
            return string.Concat(data);
        }
        /// <summary>
        /// Emits one 3-byte pointer per picture: the low and high byte of the picture label and the
        /// label divided by $4000. A null picture list yields only the header and label. As in the
        /// sentence table, the table label is inserted ahead of the picture names in the export
        /// list.
        /// </summary>
        public List<string> PictureFilesTableToAsmData(Ny8LMatrixConfig config, ref List<string> exportList)
        {
            var label = PictureFileTable;
            var currentExportIndex = exportList.Count;
            var pictures = config.ImageSorce;
            var result = new List<string>();
            foreach (var pic in pictures ?? Enumerable.Empty<ImageSourceData>())
            {
                var pictureIndex = pictures.IndexOf(pic) + 1;
                var pictureNumber = GetStepPictureNumberByte(pictureIndex);
                var name = pic.Name;
                // The trailing comment shows the picture number as a word, so the first picture is
                // marked ;$0001.
                var value = $".BYTE .LOBYTE(_{name}),.HIBYTE(_{name}),.LOBYTE(_{name}/{HexString}4000) ;{HexString}{pictureNumber[1]:X2}{pictureNumber[0]:X2}";
                result.Add(value);
                exportList.Add(name);
            }
            var picturesAsm = new List<string>
            {
                "; -------------------------------------------------------------",
                "; PICTURE FILE TABLE",
                "; -------------------------------------------------------------"
            };
            picturesAsm.Add($"_{label}:");
            picturesAsm.AddRange(result);
            exportList.Insert(currentExportIndex, label);
            return picturesAsm;
        }
        /// <summary>
        /// Emits each picture's data block followed by a blank line, using the panel's COM and SEG
        /// scan directions for every picture; a null picture list gives no lines.
        /// </summary>
        private List<string> PicturesToAsmData(Ny8LMatrixConfig config)
        {
            var com = config.ComDirection;
            var seg = config.SegDirection;
            var imageList = config.ImageSorce;
            var result = new List<string>();
            if (imageList == null)
            {
                return result;
            }
            foreach(var image in imageList) 
            {
                var pictureAsm = EncondePictureAsmData(image, com,seg);
                result.AddRange(pictureAsm);
                result.Add(string.Empty);
            }
            return result;
        }
        /// <summary>
        /// Writes a four-byte header of bytes per row, height, low byte of the total byte count and
        /// the option byte, followed by one .BYTE line per row. A 12×16 picture gives 2 bytes per
        /// row and 32 bytes in all, so the header starts $02,$10,$20.
        /// </summary>
        public List<string> EncondePictureAsmData(ImageSourceData image, DirectionType com = DirectionType.UpToDown, DirectionType seg = DirectionType.LeftToRight)
        {
            var imageData = image.SourceData;
            var imageName = image.Name;
            var width = image.Width;
            var height = image.Height;
            // Rows are padded to whole bytes: widths 1 to 8 take one byte, 9 to 16 take two.
            var widthByte = (int)Math.Ceiling(width / 8.0);
            var sizeByte = widthByte * height;
            var option = ImageOptionData(image, com, seg);
            var data = ConvertImageDataToAsmString(width, height, imageData);
            var result = new List<string>();
            result.Add("; -------------------------------------------------------------");
            result.Add("; PICTURE DATA - " + imageName);
            result.Add("; -------------------------------------------------------------");
            result.Add($"_{imageName}:");
            // Only the low byte of the total size is written, so 2 × 200 = 400 bytes is stored as
            // $90.
            result.Add($".BYTE {HexString}{widthByte:X2},{HexString}{height:X2},{HexString}{(sizeByte & 0xff):X2},{HexString}{option:X2}");
            result.AddRange(data);
            return result;
        }
        /// <summary>
        /// Splits the packed bitmap into rows of widthByte bytes each, taken in order from the
        /// start of the array. When the array is longer than width and height call for, no rows are
        /// returned. When it is shorter, rows past the end of the data get fewer values or none.
        /// </summary>
        private List<string> ConvertImageDataToAsmString(int width, int height, byte[] imageData)
        {
            var data = imageData;
            var result = new List<string>();
            var widthByte = (int)(Math.Ceiling((double)width / 8));
            var byteCount = widthByte * height;
            if (byteCount < data.Length)
            {
                return result;
            }
            for (var index = 0; index < height; index++)
            {
                var line = new List<string>();
                var startIndex = index * widthByte;
                for (var widthIndex = 0; widthIndex < widthByte; widthIndex++)
                {
                    if (startIndex + widthIndex < data.Length)
                    {
                        var value = data[startIndex + widthIndex];
                        var asmValue = $"{HexString}{value:X2}";
                        line.Add(asmValue);
                        // No comma follows the last column of a row.
                        if (widthIndex+1 != widthByte)
                        {
                            line.Add(",");
                        }
                    }
                }
                var comma = string.Concat(line);
                result.Add($".BYTE {comma}");
            }
            return result;
        }
        private List<Byte> PlayListTableAddressOffsetToByte(Ny8LMatrixConfig config)
        {
            return null;
        }
        private List<Byte> SentenceFilesTableAddessOffsetToByte(Ny8LMatrixConfig config)
        {
            return null;
        }
        private List<Byte> PictureFilesTableAddressoOffsetToByte(Ny8LMatrixConfig config)
        {
            return null;
        }
        /// <summary>
        /// Packs each play-list entry as a little-endian 16-bit word of its 0-based sentence
        /// position, without a terminator, unlike the 1-based numbers and $FFFF end written by the
        /// text path.
        /// </summary>
        private List<Byte> PlayListTableToByte(Ny8LMatrixConfig config)
        {
            var playList = config.PlayList;
            var sentenceList = config.Sentence;
            var playListByte = new List<byte>();
            foreach (var play in playList)
            {
                var sentenceIndex = sentenceList.IndexOf(play);
                var lb = (byte)((sentenceIndex & 0xff));
                var hb = (byte)((sentenceIndex >> 8) & 0xff);
                playListByte.Add(lb);
                playListByte.Add(hb);
            }
            return playListByte;
        }
        /// <summary>
        /// Builds 3-byte pointers by accumulating sentence sizes from startIndex. Each sentence
        /// counts (steps + 1) × 8 bytes, the extra 8 being the end code. The entry written is the
        /// running offset after that sentence has been added.
        /// </summary>
        private List<Byte> SentenceFilesTableToByte(Ny8LMatrixConfig config, int startIndex)
        {
            var sentenceList = config.Sentence;
            var nowIndex = startIndex;
            var tableData = new List<byte>();
            foreach (var sentence in sentenceList)
            {
                var totalLength = (sentence.Steps.Count + 1) * 8;
                var nextIndex = nowIndex + totalLength;
                // Limits the offset to 22 bits: 14 bits in the low two bytes plus 8 bank bits.
                nextIndex &= 0x3FFFFF;
                var lb = (byte)((nextIndex >> 0) & 0xff);
                // The low byte holds bits 0–7, the middle byte holds bits 8–13 with its top two
                // bits forced on (0xC0), and the third byte holds bits 14–21, a 16 KB bank number.
                // From startIndex 0, a two-step sentence adds 24, giving $18,$C0,$00.
                var hb = (byte)((0xC0 | nextIndex >> 8 & 0x3f) & 0xff);
                var eb = (byte)(nextIndex >> 14 & 0xff);
                tableData.Add(lb);
                tableData.Add(hb);
                tableData.Add(eb);
                nowIndex += totalLength;
            }
            return tableData;
        }
        /// <summary>
        /// Concatenates the 8-byte records of every step of every sentence and appends a single end
        /// code after all of them, while the text path ends each sentence separately. The sentence
        /// list must not be null, and the picture list must not be null when any step has a
        /// picture.
        /// </summary>
        private List<Byte> SenteceTableToByte(Ny8LMatrixConfig config)
        {
            var imageList = config.ImageSorce;
            var sentenceList = config.Sentence;
            var opton = config;
            var sentenceTable = new List<byte>();
            foreach (var sentence in sentenceList)
            {
                var steps = sentence.Steps;
                var sentenceData = new List<byte>();
                foreach (var step in steps)
                {
                    var effect = step.EffectSetting;
                    var imageData = step.Picture;
                    var imageIndex = imageData == null ? 0 : imageList.IndexOf(imageData) + 1;
                    var pictureNumber = GetStepPictureNumberByte(imageIndex);
                    var effectData = GetEffectByte(step, opton);
                    var durection = GetStepDurectionByte(step, opton);
                    var point = GetStepPointByte(effect);
                    sentenceData.AddRange(pictureNumber);
                    sentenceData.AddRange(effectData);
                    sentenceData.AddRange(durection);
                    sentenceData.AddRange(point);
                }
                sentenceTable.AddRange(sentenceData);
            }
            sentenceTable.AddRange(GetSenteceTableEndCode());
            return sentenceTable;
        }
        /// <summary>
        /// Uses the same pointer packing as SentenceFilesTableToByte, with each picture sized as
        /// its four header bytes (3 + 1) plus its raw data length.
        /// </summary>
        private List<Byte> PictureFilesTableToByte(Ny8LMatrixConfig config, int startIndex)
        {
            var pictures = config.ImageSorce;
            var nowIndex = startIndex;
            var tableData = new List<byte>();
            foreach (var pic in pictures)
            {
                var length =3 + 1 + pic.SourceData.Length;
                var nextIndex = nowIndex + length;
                nextIndex &= 0x3FFFFF;
                var lb = (byte)((nextIndex >> 0) & 0xff);
                var hb = (byte)((0xC0 | nextIndex >> 8 & 0x3f) & 0xff);
                var eb = (byte)(nextIndex >> 14 & 0xff);
                tableData.Add(lb);
                tableData.Add(hb);
                tableData.Add(eb);
                nowIndex += length;
            }
            return tableData;
        }
        /// <summary>
        /// Returns the four header bytes, each truncated to 8 bits, followed by the raw source
        /// bytes as given, with no row splitting or length check.
        /// </summary>
        public List<Byte> EncdoePictureData(ImageSourceData image, DirectionType com = DirectionType.UpToDown, DirectionType seg = DirectionType.LeftToRight)
        {
            var imageData = image.SourceData;
            var widthByte = (int)Math.Ceiling(image.Width / 8.0);
            var widthByteLow = (byte)(widthByte & 0xff);
            var heightByte = (byte)(image.Height & 0xff);
            var sizeByte = (byte)((widthByte * image.Height) & 0xff);
            var option = ImageOptionData(image, com, seg);
            var header = new List<byte>() { widthByteLow, heightByte, sizeByte, option };
            header.AddRange(imageData);
            return header;
        }
        /// <summary>
        /// Only the low byte of each index is kept, so values above 255 wrap.
        /// </summary>
        private List<byte> GetPanelSize(int com,int seg)
        {
            var comByte = (byte)(com & 0xff);
            var segByte = (byte)(seg & 0xff);
            return new List<byte>() { comByte, segByte };
        }
        /// <summary>
        /// 1 × 100 + 70 = 170 = $AA, stored low byte first as $AA,$00.
        /// </summary>
        private List<byte> GetDataFormatVersion()
        {
            var major = Convert.ToInt32(FormatVersionMajor) * 100;
            var minor = Convert.ToInt32(FormatVersionMinor);
            var data = major + minor;
            var lb = (byte)((data >> 0) & 0xff);
            var hb = (byte)(data >> 8 & 0xff);
            return new List<byte>() { lb, hb };
        }
        /// <summary>
        /// Bits 0–2 carry the series code and the RAM and reserved fields are all zero, so QT2121
        /// (series 5) gives $05,$00.
        /// </summary>
        private List<byte> GetIcPartNumber()
        {
            var series = GetIcSeries(Chip);
            var resver1 = 0;
            var resver2 = 0;
            var ramSize = 0;
            var ramCodingSize = 0;
            var lb = (byte)((ramSize << 7) | (ramCodingSize << 6) | (resver2 << 3) | (series & 7));
            var hb = (byte)(resver1 & 0xff);
            return new List<byte>() { lb,hb };
        }
        /// <summary>
        /// Maps each listed chip family to its series code; QT2121 and any unlisted family both get
        /// 5. Only the low three bits of the result are used in the part number.
        /// </summary>
        private int GetIcSeries(ChipFamily chip)
        {
            switch (chip)
            {
                case ChipFamily.CP0100N6:
                    {
                        return 0;
                    }
                case ChipFamily.CNYA:
                    {
                        return 1;
                    }
                case ChipFamily.CP0320:
                    {
                        return 2;
                    }
                case ChipFamily.CP0606:
                    {
                        return 3;
                    }
                case ChipFamily.CP1900:
                    {
                        return 4;
                    }
                case ChipFamily.QT2121:
                default:
                    {
                        return 5;
                    }
            }
        }
        /// <summary>
        /// Little-endian 16-bit picture number; 0 means no picture.
        /// </summary>
        private List<byte> GetStepPictureNumberByte(int index)
        {
            var pictureNumber = index;
            var lb = (byte)((pictureNumber >> 0)&0xff);
            var hb = (byte)((pictureNumber >> 8)&0xff);
            return new List<byte>() { lb, hb };
        }
        /// <summary>
        /// Every effect, whatever its type, gets its duration word from its Duration; config is not
        /// consulted here.
        /// </summary>
        private List<byte> GetStepDurectionByte(Ny8LStep step, Ny8LMatrixConfig config)
        {
            var effect = step.EffectSetting;
            return GetDefaultStepDurectionByte(effect);
        }
        /// <summary>
        /// Returns zero for steps that are not marquees; otherwise returns the low 16 bits of the
        /// marquee shift count.
        /// </summary>
        private List<byte> GetMarqueeStepDurectionByte(Ny8LStep step, Ny8LMatrixConfig config)
        {
            var option = config;
            var stepObject = step;
            if (!(stepObject.EffectSetting is MarqueeEffect))
            {
                return new List<byte>() { 0x00, 0x00 };
            }
            var durectionCount = GetMarqueeDurectionCount(stepObject, option);
            var lb = (byte)(((durectionCount >> 0) & 0xFF));
            var hb = (byte)(((durectionCount >> 8) & 0xFF));
            return new List<byte>() { lb, hb };
        }
        private List<byte> GetFlowingStepDurectionByte(Ny8LStep step, Ny8LMatrixConfig config)
        {
            if (!(step.EffectSetting is FlowingEffect))
            {
                return new List<byte>() { 0x00, 0x00 };
            }
            var durectionCount = GetFlowingDurectionCount(step);
            var lb = (byte)(((durectionCount >> 0) & 0xFF));
            var hb = (byte)(((durectionCount >> 8) & 0xFF));
            return new List<byte>() { lb, hb };
        }
        /// <summary>
        /// Low 16 bits of the default count, low byte first; the delay effect carries bits 16–23
        /// separately in its effect word.
        /// </summary>
        private List<byte> GetDefaultStepDurectionByte(AbstractEffect effect)
        {
            var durectionCount = GetDefaultDurectionCount(effect);
            var lb = (byte)(((durectionCount >> 0) & 0xFF));
            var hb = (byte)(((durectionCount >> 8) & 0xFF));
            return new List<byte>() { lb, hb };
        }
        /// <summary>
        /// Returns Y before X, each truncated to 8 bits; the text path prints element 1 first, so X
        /// ends up in the high byte of the word.
        /// </summary>
        private List<byte> GetStepPointByte(AbstractEffect effect)
        {
            var lb = (byte)((effect.X & 0xff));
            var hb = (byte)((effect.Y & 0xff));
            return new List<byte>() { hb, lb };
        }
        /// <summary>
        /// Sentence terminator: $FF,$FF in the picture-number slot followed by six zero bytes, the
        /// same 8-byte size as a step record.
        /// </summary>
        private List<byte> GetSenteceTableEndCode()
        {
            var data = new List<byte>() 
            {
                0xff,
                0xff,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00
            };
            return data;
        }
        /// <summary>
        /// Picks the encoder by effect type. In the low byte, bits 0–4 hold the control code (1
        /// fill, 2 delay, 3 static, 4 twinkle, 5 marquee, 6 flowing), bit 5 the invert or fill
        /// flag, and bits 6–7 direction or count bits; the meaning of the high byte depends on the
        /// effect.
        /// </summary>
        private List<byte> GetEffectByte(Ny8LStep step, Ny8LMatrixConfig config)
        {
            var effect = step.EffectSetting;
            if (effect is DelayEffect)
            {
                return GetDelayEffectByte(effect);
            }
            if (effect is StaticEffect)
            {
                return GetStaticEffectByte(effect);
            }
            if (effect is All0Effect)
            {
                return GetAllDataEffectByte(effect);
            }
            if (effect is All1Effect)
            {
                return GetAllDataEffectByte(effect);
            }
            if (effect is TwinkleEffect)
            {
                return GetTwinkleEffect(effect);
            }
            if (effect is MarqueeEffect)
            {
                return GetMarqueeEffect(step, config);
            }
            if (effect is FlowingEffect)
            {
                return GetFlowingEffect(step);
            }
            return null;
        }
        /// <summary>
        /// The high byte carries bits 16–23 of the duration count, extending the 16-bit duration
        /// word to 24 bits. A delay with Duration 300 gives 75000 = $124F8, so the duration word is
        /// $24F8 and this byte is $01.
        /// </summary>
        private List<byte> GetDelayEffectByte(AbstractEffect effect)
        {
            var target = effect as DelayEffect;
            if (target == null)
            {
                return null;
            }
            var lb = EffectLowByte(target, 0X02);
            var hb = (byte)((GetDefaultDurectionCount(target) >> 16) & 0xff);
            return new List<byte>() { lb, hb };
        }
        /// <summary>
        /// Static effects use control code 3 with the invert flag and a zero high byte; an inverted
        /// static step gives $23,$00.
        /// </summary>
        private List<byte> GetStaticEffectByte(AbstractEffect effect)
        {
            var target = effect as StaticEffect;
            if (target == null)
            {
                return null;
            }
            var lb = EffectLowByte(target, 0X03);
            var hb = (byte)0X00;
            return new List<byte>() { lb, hb };
        }
        /// <summary>
        /// All0 and All1 share control code 1, and bit 5 tells them apart, giving $01 for All0 and
        /// $21 for All1.
        /// </summary>
        private List<byte> GetAllDataEffectByte(AbstractEffect effect)
        {
            var target = effect;
            if (!(target is All0Effect || target is All1Effect))
            {
                return null;
            }
            var lb = AllDataEffectLowByte(target, 0X01);
            var hb = (byte)0X00;
            return new List<byte>() { lb, hb };
        }
        /// <summary>
        /// The count is 1000 / Frequency / 4 / 2, rounded up. Its low 8 bits become the high byte
        /// and bits 8–9 go into bits 6–7 of the low byte. Frequency 5 gives 25, so a non-inverted
        /// twinkle is $04,$19.
        /// </summary>
        private List<byte> GetTwinkleEffect(AbstractEffect effect)
        {
            var target = effect as TwinkleEffect;
            if (target == null)
            {
                return null;
            }
            var frequency = target.Frequency;
            var durectionCount = (int)Math.Ceiling(1000 / frequency / 4 / 2);
            var durectionCountHb = (byte)((durectionCount >> 0) & 0xff);
            var effectLb = EffectLowByte(target, 0X04);
            var headerLb = (byte)((((durectionCount >> 8) & 0x3) << 6) | effectLb);
            return new List<byte>() { headerLb, durectionCountHb };
        }
        /// <summary>
        /// Bits 6–7 of the low byte take the direction code and the high byte takes the low 8 bits
        /// of the shift count, so a count above 255 keeps only its low byte here.
        /// </summary>
        private List<byte> GetMarqueeEffect(Ny8LStep step, Ny8LMatrixConfig config)
        {
            var option = config;
            var stepObject = step;
            var target = stepObject.EffectSetting as MarqueeEffect;
            if (target == null)
            {
                return null;
            }
            var lb = EffectLowByte(target, 0X05);
            var durectionType = GetDirectionTypeData(target.MarqueeDirection);
            var durectionCount = GetMarqueeDurectionCount(stepObject, option);
            lb = (byte)((((durectionType & 0x3) << 6) | lb) & 0xff);
            
            var durectionCountHb = (byte)((durectionCount >> 0) & 0xff);
            return new List<byte>() { lb, durectionCountHb };
        }
        /// <summary>
        /// Same layout as the marquee encoder, with the count based on the picture's width or
        /// height.
        /// </summary>
        private List<byte> GetFlowingEffect(Ny8LStep step)
        {
            var target = step.EffectSetting as FlowingEffect;
            if (target == null)
            {
                return null;
            }
            var lb = EffectLowByte(target, 0X06);
            var durectionType = GetDirectionTypeData(target.FlowingDirection);
            var durectionCount = GetFlowingDurectionCount(step);
            lb = (byte)((((durectionType &0x3) << 6) | lb) & 0xff);
            var durectionCountHb = (byte)((durectionCount >> 0) & 0xff);
            return new List<byte>() { lb, durectionCountHb };

        }
        /// <summary>
        /// Multiplies Duration by 1000 and divides by 4, rounding up: Duration 1 gives 250.
        /// </summary>
        private int GetDefaultDurectionCount(AbstractEffect effect)
        {
            return (int)Math.Ceiling(effect.Duration * 1000 / 4);
        }
        /// <summary>
        /// The shift count is the picture's width for horizontal flows and its height for vertical
        /// ones, and the duration is divided over those shifts. A 16-pixel-wide picture flowing for
        /// Duration 2 gives 2000 / 16 / 4 = 31.25, rounded up to 32. The step must have a picture.
        /// </summary>
        private int GetFlowingDurectionCount(Ny8LStep step)
        {
            var target = step.EffectSetting as FlowingEffect;
            var image = step.Picture;
            if (target == null)
            {
                return 0;
            }
            var offsetCount = 0;
            var durection = target.FlowingDirection;
            switch (durection)
            {
                case DirectionType.LeftToRight:
                case DirectionType.RightToLeft:
                    {
                        offsetCount = image.Width;
                        break;
                    }
                case DirectionType.UpToDown:
                case DirectionType.DownToUp:
                    {
                        offsetCount = image.Height;
                        break;
                    }
            }
            return (int)Math.Ceiling(target.Duration * 1000 / offsetCount / 4);
        }
        /// <summary>
        /// Divides the duration by a shift count chosen by direction. Left-to-right uses SegIndex −
        /// X + 1 and up-to-down uses ComIndex − Y + 1, while the opposite directions add the
        /// picture's width or height to the start, plus 1. With SegIndex 31, X 0 and Duration 1:
        /// 1000 / 32 / 4 = 7.8125, rounded up to 8.
        /// </summary>
        private int GetMarqueeDurectionCount(Ny8LStep step, Ny8LMatrixConfig config)
        {
            var target = step.EffectSetting as MarqueeEffect;
            var option = config;
            var image = step.Picture;
            if (target == null)
            {
                return 0;
            }
            var offsetCount = 0;
            var durection = target.MarqueeDirection;
            switch (durection)
            {
                case DirectionType.LeftToRight:
                    {
                        offsetCount = option.SegIndex - target.X + 1;
                        break;
                    }
                case DirectionType.RightToLeft:
                    {
                        offsetCount = image.Width + target.X + 1;
                        break;
                    }
                case DirectionType.DownToUp:
                    {
                        offsetCount = image.Height + target.Y + 1;
                        break;
                    }
                case DirectionType.UpToDown:
                    {
                        offsetCount = option.ComIndex - target.Y + 1;
                        break;
                    }
            }
            return (int)Math.Ceiling(target.Duration * 1000 / offsetCount / 4);
        }
        /// <summary>
        /// Two-bit direction code placed in bits 6–7 of marquee and flowing effect bytes; unlisted
        /// values map to 0, the same as left-to-right.
        /// </summary>
        private int GetDirectionTypeData(DirectionType type)
        {
            switch (type)
            {
                case DirectionType.LeftToRight:
                    {
                        return 0;
                    }
                case DirectionType.RightToLeft:
                    {
                        return 1;
                    }
                case DirectionType.UpToDown:
                    {
                        return 2;
                    }
                case DirectionType.DownToUp:
                    {
                        return 3;
                    }
                default: return 0;
            }
        }
        /// <summary>
        /// Puts 1 in bit 5 for All1 and 0 for anything else, above the control code.
        /// </summary>
        private byte AllDataEffectLowByte(AbstractEffect effect, int controlCode)
        {
            var allData = effect is All1Effect ? 1 : 0;
            return (byte)(((allData << 5) | controlCode) & 0xff); 
        }
        /// <summary>
        /// Bit 5 is set for inverted effects; an inverted marquee is $25 before its direction bits
        /// are added.
        /// </summary>
        private byte EffectLowByte(AbstractEffect effect, int controlCode)
        {
            return (byte)((((effect.Invert ? 1 : 0) << 5) | controlCode) & 0xff);
        }
        /// <summary>
        /// Builds the option byte as a bit string: seg direction in bits 7–6, com direction in bits
        /// 5–4, and the number of used pixels in the last byte of a row in bits 3–0. A
        /// 12-pixel-wide picture scanned left-to-right and up-to-down gives 11, 01, 0100, which is
        /// $D4.
        /// </summary>
        private byte ImageOptionData(ImageSourceData image,DirectionType com, DirectionType seg)
        {
            var width = image.Width;
            // A width that is a multiple of 8 reports a full last byte as 8 rather than 0, written
            // in four bits as 1000.
            var widthValue = width % 8 == 0 ? 8 : width % 8;
            var comResult = ComDirectionValue(com);
            var segResult = SegDirectionValue(seg);
            var widthBinaryString = Convert.ToString(widthValue, 2).PadLeft(4, '0');
            var widthResult = widthBinaryString.Select(c => { return c.ToString(); }).ToList();
            var result = new List<string>();
            result.AddRange(segResult);
            result.AddRange(comResult);
            result.AddRange(widthResult);
            return Convert.ToByte(string.Concat(result), 2);
        }
        /// <summary>
        /// COM and SEG use the same two-bit mapping, and any unlisted value defaults to 01, the
        /// up-to-down code.
        /// </summary>
        public List<String> ComDirectionValue(DirectionType type)
        {
            switch (type)
            {
                case DirectionType.UpToDown:
                    {
                        return new List<string>() { "0", "1" };
                    }
                case DirectionType.DownToUp:
                    {
                        return new List<string>() { "0", "0" };
                    }
                case DirectionType.RightToLeft:
                    {
                        return new List<string>() { "1", "0" };
                    }
                case DirectionType.LeftToRight:
                    {
                        return new List<string>() { "1", "1" };
                    }
                default:
                    {
                        return new List<string>() { "0", "1" };
                    }
            }
        }
        /// <summary>
        /// Same mapping as ComDirectionValue; its two bits go to the top of the option byte.
        /// </summary>
        public List<string> SegDirectionValue(DirectionType type)
        {
            switch (type)
            {
                case DirectionType.UpToDown:
                    {
                        return new List<string>() { "0", "1" };
                    }
                case DirectionType.DownToUp:
                    {
                        return new List<string>() { "0", "0" };
                    }
                case DirectionType.RightToLeft:
                    {
                        return new List<string>() { "1", "0" };
                    }
                case DirectionType.LeftToRight:
                    {
                        return new List<string>() { "1", "1" };
                    }
                default:
                    {
                        return new List<string>() { "0", "1" };
                    }
            }
        }
    }
}
