/*
 * Checks that icon-segment items written by LdbFileWriter come back intact through
 * LcdProjectReader's item parser. It also checks that the library and project readers turn away
 * files of the wrong kind, and that the embedded IconGameDemo resource opens as an icon-based
 * project whose mappings fit its panel. xUnit makes a new instance for each test and disposes it
 * afterwards, so every test works in its own temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Q_LCD.Core.Enum;
using Q_LCD.Core.LdbFile;
using Q_LCD.Core.Project;
using Q_LCD.Model.LdbFile;
using Q_LCD.Model.Project;
using Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor;
using Xunit;

namespace QLCD.Tests.Project
{
    // The jobs "keep custom icons in the icon library" (SegmentService.SaveToLdbFile ->
    // LdbFileWriter; IconSegmentDataBaseModel and IconDefaultListViewModel -> LdbFileReader) and
    // "open a project" (DataService.OpenProjectFile -> LcdProjectReader). Under Mono, LcdProject,
    // IconSimutlorInfo and ImageData do not load (their bitmap fields need PresentationCore), so a
    // whole project or library can't be built or read back here: the icon items go through the
    // writer and the reader's shared parser, which both LcdProjectReader and LdbFileReader use.
    public class LcdProjectFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "qlcd-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Each test gets an empty folder of its own. Dispose deletes the folder together with
        /// everything the test wrote.
        /// </summary>
        public LcdProjectFileTests() { Directory.CreateDirectory(_folder); }

        public void Dispose() { Directory.Delete(_folder, true); }

        /// <summary>
        /// Every step gets the same colour, so the colour read back shows that DisplayColor is kept
        /// for each step.
        /// </summary>
        private static IconStep Step(string name, int? com, int? seg) =>
            new IconStep { SourceName = name, ComIndex = com, SegIndex = seg, DisplayColor = "#FF000000" };

        /// <summary>
        /// The reader is built with a null path because only its parser for IconItems elements is
        /// called here. The caller picks the owner element, since that element sits in a different
        /// place in a library and in a project.
        /// </summary>
        private static List<IIconSimutlorData> ReadIconItems(XElement owner) =>
            new LcdProjectReader(null).GetIconSimutlorData(owner.Element("IconItems"));

        [Fact]
        public void IconLibraryWrittenKeepsItsSegments()
        {
            var path = Path.Combine(_folder, "Custom2.lcd");
            var info = new LdbFileInfo
            {
                Name = "Custom2", PanelWidth = 120, PanelHeight = 60,
                ToolVersion = new ToolVersionInfo { Product = "Q-LCD", Major = "1", Minor = "13", Build = "0", Revision = "112", NyBuild = "220630", NyRevision = "00" },
                SegmentSource = new List<IIconSimutlorData>
                {
                    new FourteenSegmentData { Name = "F1", Width = 40, Height = 60, CoordinateX = 5.5, CoordinateY = 2, SegmentInterval = 1.25,
                        StepMappingCollection = new List<IconStep> { Step("g2", 1, 3), Step("a", null, null) } },
                    new ImageSegmentData { Name = "I1", SourceName = "P001", Width = 16, Height = 16, StepMappingCollection = new List<IconStep> { Step("I1", 0, 2) } },
                    new PathSegmentData { Name = "P1", Width = 10, Height = 5, PathData = "M0,0L10,5", PathName = "bar", StepMappingCollection = new List<IconStep> { Step("P1", 2, 0) } },
                    new CustomSegmentData { Name = "C1", CustomName = "Custom1", Width = 90, Height = 45, CoordinateX = 1, CoordinateY = 2,
                        Childs = new List<IIconSimutlorData> {
                            new MatrixSegmentData { Name = "M1", Row = 5, Column = 7, StepMappingCollection = new List<IconStep> { Step("M1_0_0", 3, 1) } },
                            new UserSegmentData { Name = "U1", PanelWidth = 30, PanelHeight = 20,
                                PathSegments = { new PathSegmentData { Name = "U1a", Width = 3, Height = 4, PathData = "M0,0L3,4" } },
                                StepMappingCollection = new List<IconStep> { Step("U1a", 2, 2) } } } }
                }
            };

            // The library is written to disk and loaded again, so the check covers the real file
            // format, not objects in memory.
            new LdbFileWriter(info).Writer(path);
            // In a library file, IconItems hangs directly under the root.
            var items = ReadIconItems(XDocument.Load(path).Root);

            // The items come back in the order they were written, each with its concrete type; the
            // sequence comparison also fixes the count at four.
            Assert.Equal(new[] { typeof(FourteenSegmentData), typeof(ImageSegmentData), typeof(PathSegmentData), typeof(CustomSegmentData) }, items.Select(i => i.GetType()));
            var fourteen = (FourteenSegmentData)items[0];
            // The d suffixes make the expected tuple's elements doubles, matching the properties,
            // so Assert.Equal compares two tuples of the same type.
            Assert.Equal(("F1", 40d, 60d, 5.5, 2d, 1.25), (fourteen.Name, fourteen.Width, fourteen.Height, fourteen.CoordinateX, fourteen.CoordinateY, fourteen.SegmentInterval));
            // A step written with no COM and no SEG reads back as null for both, not as 0.
            Assert.Equal(new (string, int?, int?, string)[] { ("g2", 1, 3, "#FF000000"), ("a", null, null, "#FF000000") },
                fourteen.StepMappingCollection.Select(s => (s.SourceName, s.ComIndex, s.SegIndex, s.DisplayColor)));
            // The image segment keeps the name of the picture it shows (P001) apart from its own
            // name.
            Assert.Equal(("I1", "P001", 0, 2), (items[1].Name, ((ImageSegmentData)items[1]).SourceName, ((ImageSegmentData)items[1]).StepMappingCollection[0].ComIndex, ((ImageSegmentData)items[1]).StepMappingCollection[0].SegIndex));
            var path1 = (PathSegmentData)items[2];
            Assert.Equal(("M0,0L10,5", "bar", 2), (path1.PathData, path1.PathName, path1.StepMappingCollection[0].ComIndex));

            var custom = (CustomSegmentData)items[3];
            Assert.Equal(("C1", "Custom1", 90d, 1d), (custom.Name, custom.CustomName, custom.Width, custom.CoordinateX));
            // The children of a custom segment are parsed recursively and keep their types and
            // order.
            var matrix = Assert.IsType<MatrixSegmentData>(custom.Childs[0]);
            Assert.Equal((5, 7, "M1_0_0", 3, 1), (matrix.Row, matrix.Column, matrix.StepMappingCollection[0].SourceName, matrix.StepMappingCollection[0].ComIndex, matrix.StepMappingCollection[0].SegIndex));
            var user = Assert.IsType<UserSegmentData>(custom.Childs[1]);
            var userPath = user.PathSegments.Single();
            // The user segment keeps its own panel size and its one path segment, which Single
            // also checks.
            Assert.Equal((30d, 20d, "U1a", 3d, "M0,0L3,4", 2), (user.PanelWidth, user.PanelHeight, userPath.Name, userPath.Width, userPath.PathData, user.StepMappingCollection[0].SegIndex));
            // No extra children appear beyond the two that were written.
            Assert.Equal(2, custom.Childs.Count);
        }

        [Fact]
        public void FilesOfAnotherKindAreRefused()
        {
            var libraryPath = Path.Combine(_folder, "library.lcd");
            // A library with no segments is still a well-formed library file. It serves here as a
            // file that the project reader must refuse.
            new LdbFileWriter(new LdbFileInfo { Name = "Custom3", SegmentSource = new List<IIconSimutlorData>() }).Writer(libraryPath);
            var projectPath = Path.Combine(_folder, "IconGameDemo");
            // The demo project comes from the program's resources and has no extension.
            File.WriteAllBytes(projectPath, Q_LCD.Properties.Resources.IconGameDemo);
            // A picture exported by ImageListViewModel shares the .lcd extension.
            var picturePath = Path.Combine(_folder, "P001.lcd");
            // This is an XML file whose root element is Image.
            new XDocument(new XElement("Image", new XAttribute("Width", 1), new XAttribute("Height", 1))).Save(picturePath);
            var textPath = Path.Combine(_folder, "notes.lcd");
            File.WriteAllText(textPath, "not xml");

            // LdbFileReader gives null, and IconDefaultListViewModel then shows message 8.
            var reader = new LdbFileReader();
            // A project's root given as an element also gives null.
            Assert.Null(reader.Reader(XDocument.Load(projectPath).Root));
            // Null comes back for a picture, for text that is not XML, and for a path that does
            // not exist, so this overload handles load failures without throwing.
            Assert.Null(reader.Reader(picturePath));
            Assert.Null(reader.Reader(textPath));
            Assert.Null(reader.Reader(Path.Combine(_folder, "missing.lcd")));

            // LcdProjectReader throws, and DataService.OpenProjectFile passes that on to Open.
            Assert.Equal("Project element is not exist!", Assert.ThrowsAny<Exception>(() => new LcdProjectReader(libraryPath).GetProject()).Message);
            // Text that is not XML surfaces as an XmlException, or a subclass of it, from loading.
            Assert.ThrowsAny<System.Xml.XmlException>(() => new LcdProjectReader(textPath).GetProject());
        }

        [Fact]
        public void SoftwareSimulatorDemoOpensAsIconProject()
        {
            // MainViewModel.SoftwareSimulator writes the resource out and opens it with DataService,
            // which refuses a file whose Product is not Q-LCD.
            var path = Path.Combine(_folder, "IconGameDemo");
            File.WriteAllBytes(path, Q_LCD.Properties.Resources.IconGameDemo);
            var reader = new LcdProjectReader(path);

            // GetProject gives the settings that are checked below: Mode, ComCount and SegCount.
            var settings = reader.GetProject();

            Assert.Equal("Q-LCD", reader.GetVersion().Product);
            Assert.Equal(LcdMode.IconBased, settings.Mode);
            // In a project, the icon items sit under SimultorGroup/IconSimultor rather than under
            // the root.
            var items = ReadIconItems(XDocument.Load(path).Root.Element("SimultorGroup").Element("IconSimultor"));
            var steps = items.SelectMany(item => item.MappingCollection.Cast<IconStep>()).ToList();
            // IconSimulatorDialogViewModel's demo lights COM0 SEG0-11 (ring), COM1 SEG0-2 (indicators) and
            // SEG3-9 (hundreds), COM2 SEG0-6 (tens) and COM3 SEG0-6 (units).
            var lit = new[] { 12, 10, 7, 7 }.SelectMany((count, com) => Enumerable.Range(0, count).Select(seg => ((int?)com, (int?)seg)));
            // Subset takes the superset first, so every (COM, SEG) pair mapped in the file must be
            // one of the demo's lit pairs.
            Assert.Subset(new HashSet<(int?, int?)>(steps.Select(step => (step.ComIndex, step.SegIndex))), new HashSet<(int?, int?)>(lit));
            // A null index compares as false, so this also requires every step to have both a COM
            // and a SEG.
            Assert.All(steps, step => Assert.True(step.ComIndex < settings.ComCount && step.SegIndex < settings.SegCount));
            // No two steps map to the same COM and SEG pair.
            Assert.Equal(steps.Count, steps.Select(step => (step.ComIndex, step.SegIndex)).Distinct().Count());
        }
    }
}
