/*
 * A named action that can be undone and redone, exposing the object that raised it.
 */
namespace Q_LCD.Model.UndoRedo.Data
{
    public interface IUndoRedo
    {
        string Name { get;}

        void Undo();

        void Redo();

        object Sender { get; }

    }
}
