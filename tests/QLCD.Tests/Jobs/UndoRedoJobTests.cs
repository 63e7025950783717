using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Q_LCD.Model.UndoRedo;
using Q_LCD.Model.UndoRedo.Data;
using Xunit;

namespace QLCD.Tests.Jobs
{
    // Job A8 (Edit > Undo / Redo, Ctrl+Z / Ctrl+Y): MainViewModel calls the one UndoRedoManager that
    // DataService holds (100 steps); the image list records its adds and deletes in it as
    // UndoRedoCollectionModel<ImageDataModel> entries (ImageListViewModel.AddImageClick, DelImageClick).
    // ImageDataModel does not load under Mono (its bitmap field needs PresentationCore), so the
    // pictures here are names; the manager and the undo entries are the program's.
    public class UndoRedoJobTests
    {
        private static UndoRedoCollectionModel<string> Step(IList<string> images, string item, NotifyCollectionChangedAction action) =>
            new UndoRedoCollectionModel<string>(null, images, new List<string> { item }, action, action.ToString());

        [Fact]
        public void ImageListAddAndDeleteAreUndoneAndRedoneInTurn()
        {
            var manager = new UndoRedoManager { MaximumUndoLimit = 100 };
            var images = new ObservableCollection<string>();

            images.Add("P001"); manager.Add(Step(images, "P001", NotifyCollectionChangedAction.Add));
            images.Add("P002"); manager.Add(Step(images, "P002", NotifyCollectionChangedAction.Add));
            images.Remove("P001"); manager.Add(Step(images, "P001", NotifyCollectionChangedAction.Remove));

            manager.Undo();
            Assert.Equal(new[] { "P002", "P001" }, images);
            manager.Undo();
            Assert.Equal(new[] { "P001" }, images);
            manager.Redo();
            Assert.Equal(new[] { "P001", "P002" }, images);
            Assert.True(manager.CanRedo);

            // A new edit after an undo drops what could still be redone.
            images.Add("P003"); manager.Add(Step(images, "P003", NotifyCollectionChangedAction.Add));
            Assert.False(manager.CanRedo);
            manager.Redo();
            Assert.Equal(new[] { "P001", "P002", "P003" }, images);
        }

        [Fact]
        public void OnlyTheLastHundredStepsCanBeUndone()
        {
            var manager = new UndoRedoManager { MaximumUndoLimit = 100 };
            var images = new ObservableCollection<string>();
            foreach (var name in Enumerable.Range(0, 101).Select(i => "P" + i))
            {
                images.Add(name);
                manager.Add(Step(images, name, NotifyCollectionChangedAction.Add));
            }

            while (manager.CanUndo) manager.Undo();

            Assert.Equal("P0", Assert.Single(images));
        }
    }
}
