using System.Collections.Generic;
using System.Linq;
using Quaneno.Qlcd.Image.Encoder.MatrixEncoder;
using Quaneno.Qlcd.Image.Enum;
using Quaneno.Qlcd.Image.Model.EffectSetting.Ny8L;
using Quaneno.Qlcd.Image.Model.EncodeConfig.Ny8L;
using Quaneno.Qlcd.Image.Model.EncodeData;
using Quaneno.Qlcd.Image.Model.Image;
using Quaneno.Qlcd.Image.Model.Sentence.Ny8L;
using Xunit;

namespace QLCD.Tests.Image
{
    // The job "build NY8L asm output": MainViewModel.BuildCCompiler hands a Ny8LMatrixConfig to
    // EncodeToAsm and writes SourceString to .s and HeaderString to .h. Expected values are worked
    // out by hand from the encoder's rules (ticks of 4 ms, effect byte = direction<<6 | invert<<5 | code).
    public class Ny8LMatrixEncoderTests
    {
        private static readonly ImageSourceData PicA = new ImageSourceData("PIC_A", 10, 2, new byte[] { 0xFF, 0x03, 0x01, 0x02 });
        private static readonly ImageSourceData PicB = new ImageSourceData("PIC_B", 8, 1, new byte[] { 0x81 });

        private static Ny8LMartixAsmData Encode(params Ny8LStep[] steps)
        {
            var sentence = new Ny8LSentence { Index = 1, Steps = steps.ToList() };
            var config = new Ny8LMatrixConfig
            {
                ComIndex = 16, SegIndex = 32,
                ComDirection = DirectionType.UpToDown, SegDirection = DirectionType.LeftToRight,
                ImageSorce = new List<ImageSourceData> { PicA, PicB },
                Sentence = new List<Ny8LSentence> { sentence },
                PlayList = new List<Ny8LSentence> { sentence }
            };
            IEncodeData data = new Ny8LMatrixEncoder().EncodeToAsm(config);
            return (Ny8LMartixAsmData)data;
        }

        private static string StepLine(AbstractEffect effect, ImageSourceData picture = null)
        {
            var source = Encode(new Ny8LStep { Picture = picture, EffectSetting = effect }).SourceString;
            var start = source.IndexOf("_QLCD_SENTENCE1_TABLE:");
            return source[start + 2];
        }

        [Fact]
        public void PlayListOfTwoPicturesEncodesHeaderStepsAndEndCode()
        {
            var asm = Encode(
                new Ny8LStep { Picture = PicA, EffectSetting = new StaticEffect { Duration = 1.5, X = 3, Y = 2 } },
                new Ny8LStep { Picture = PicB, EffectSetting = new MarqueeEffect { Duration = 1, MarqueeDirection = DirectionType.RightToLeft } });
            var s = asm.SourceString;

            Assert.Equal(new[] { "_QLCD_PLAYLIST", "_QLCD_PLAYLIST_TABLE", "_QLCD_SENTENCE_FILE_TABLE", "_QLCD_SENTENCE1_TABLE", "_QLCD_PICTURE_FILE_TABLE", "_PIC_A", "_PIC_B" },
                s.Where(l => l.StartsWith(".export ")).Select(l => l.Substring(8)));
            // series 5 (QT2121), format 1.70 = 170, COM 16, SEG 32
            Assert.Equal(".BYTE $05,$00,$AA,$00,$10,$20", s[s.IndexOf("_QLCD_PLAYLIST:") + 1]);
            var table = s.IndexOf("_QLCD_PLAYLIST_TABLE:");
            Assert.Equal(new[] { ".WORD $0001", ".WORD $FFFF" }, s.Skip(table + 1).Take(2));
            var sentence = s.IndexOf("_QLCD_SENTENCE1_TABLE:");
            Assert.Equal(new[]
            {
                // picture 1, static (3), 1.5 s = 375 ticks, Y=2 low byte and X=3 high byte
                ".WORD $0001,$0003,$0177,$0302",
                // picture 2, marquee right to left: 1<<6|5, ceil(1000 / (8+0+1) / 4) = 28; 1 s = 250 ticks
                ".WORD $0002,$1C45,$00FA,$0000",
                ".WORD $FFFF,$0000,$0000,$0000"
            }, s.Skip(sentence + 2).Take(3));
            Assert.Equal(".BYTE .LOBYTE(_PIC_B),.HIBYTE(_PIC_B),.LOBYTE(_PIC_B/$4000) ;$0002", s[s.IndexOf("_QLCD_PICTURE_FILE_TABLE:") + 2]);
            // bytes per row 2, height 2, size 4, option SEG 11 | COM 01 | width%8 0010
            var picA = s.IndexOf("_PIC_A:");
            Assert.Equal(new[] { ".BYTE $02,$02,$04,$D2", ".BYTE $FF,$03", ".BYTE $01,$02" }, s.Skip(picA + 1).Take(3));
            // a whole byte of width is counted as 8
            Assert.Equal(new[] { ".BYTE $01,$01,$01,$D8", ".BYTE $81" }, s.Skip(s.IndexOf("_PIC_B:") + 1).Take(2));
            Assert.Contains("extern const uint8_t PIC_B[];", asm.HeaderString);
            Assert.Equal("#endif", asm.HeaderString.Last());
        }

        [Fact]
        public void EachEffectTypeEncodesItsControlWord()
        {
            Assert.Equal(".WORD $0000,$0002,$007D,$0000", StepLine(new DelayEffect { Duration = 0.5 }));
            // 300 s = 75000 ticks = $0124F8: bits 16-23 go into the effect's high byte
            Assert.Equal(".WORD $0000,$0102,$24F8,$0000", StepLine(new DelayEffect { Duration = 300 }));
            Assert.Equal(".WORD $0000,$0001,$0000,$0000", StepLine(new All0Effect()));
            Assert.Equal(".WORD $0000,$0021,$0000,$0000", StepLine(new All1Effect()));
            Assert.Equal(".WORD $0001,$0023,$00FA,$0000", StepLine(new StaticEffect { Duration = 1, Invert = true }, PicA));
            // twinkle 2 Hz, inverted: ceil(1000/2/4/2) = 63, low byte 1<<5|4
            Assert.Equal(".WORD $0001,$3F24,$01F4,$0000", StepLine(new TwinkleEffect { Duration = 2, Frequency = 2, Invert = true }, PicA));
            // twinkle 0.4 Hz: 313 = $139, bits 8-9 land in bits 6-7 of the low byte
            Assert.Equal(".WORD $0001,$3944,$01F4,$0000", StepLine(new TwinkleEffect { Duration = 2, Frequency = 0.4 }, PicA));
            // marquee left to right runs SEG - X + 1 = 32 - 2 + 1 = 31 columns: ceil(1000/31/4) = 9
            Assert.Equal(".WORD $0001,$0905,$00FA,$0200", StepLine(new MarqueeEffect { Duration = 1, X = 2, MarqueeDirection = DirectionType.LeftToRight }, PicA));
            // marquee up to down runs COM - Y + 1 = 17 rows: ceil(1000/17/4) = 15, direction 2
            Assert.Equal(".WORD $0001,$0F85,$00FA,$0000", StepLine(new MarqueeEffect { Duration = 1, MarqueeDirection = DirectionType.UpToDown }, PicA));
            // marquee down to up runs H + Y + 1 = 2 + 1 + 1 = 4 rows: ceil(1000/4/4) = 63, direction 3
            Assert.Equal(".WORD $0001,$3FC5,$00FA,$0001", StepLine(new MarqueeEffect { Duration = 1, Y = 1, MarqueeDirection = DirectionType.DownToUp }, PicA));
            // flowing up to down over the picture's height 2: ceil(2000/2/4) = 250, direction 2
            Assert.Equal(".WORD $0001,$FA86,$01F4,$0000", StepLine(new FlowingEffect { Duration = 2, FlowingDirection = DirectionType.UpToDown }, PicA));
            // flowing right to left over the width 10: ceil(1000/10/4) = 25, direction 1
            Assert.Equal(".WORD $0001,$1946,$00FA,$0000", StepLine(new FlowingEffect { Duration = 1, FlowingDirection = DirectionType.RightToLeft }, PicA));
        }

        [Theory]
        [InlineData(DirectionType.UpToDown, DirectionType.LeftToRight, ".BYTE $02,$02,$04,$D2")]
        [InlineData(DirectionType.DownToUp, DirectionType.RightToLeft, ".BYTE $02,$02,$04,$82")]
        [InlineData(DirectionType.LeftToRight, DirectionType.UpToDown, ".BYTE $02,$02,$04,$72")]
        [InlineData(DirectionType.RightToLeft, DirectionType.DownToUp, ".BYTE $02,$02,$04,$22")]
        public void ComAndSegDirectionsGoIntoThePictureOptionByte(DirectionType com, DirectionType seg, string header)
        {
            var lines = new Ny8LMatrixEncoder().EncondePictureAsmData(PicA, com, seg);
            Assert.Equal(header, lines[4]);
        }

        [Fact]
        public void PictureOfMoreThan255BytesGivesTheSizeByteOnly()
        {
            // 96 x 32: 12 bytes a row, 384 = $180 bytes, of which the header's .BYTE takes $80
            var lines = new Ny8LMatrixEncoder().EncondePictureAsmData(new ImageSourceData("PIC_W", 96, 32, new byte[384]));
            Assert.Equal(".BYTE $0C,$20,$80,$D8", lines[4]);
        }
    }
}
