/*
 * One selected WPF Path, a non-generic multi-selection list and a call that clears all selections.
 */
using System.Collections;
using System.Windows.Shapes;

namespace Q_LCD.Model.SimutlorData.IconBaseData
{
    interface IPathSegmentControl
    {
        Path SelectedPath { get; }

        void SetSelectedPath(Path path);

        IList MuiltiSelectedPath { get; }

        void ClearAllSelectPath();

    }
}
