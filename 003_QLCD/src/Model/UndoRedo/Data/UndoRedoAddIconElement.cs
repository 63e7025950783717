/*
 * Undo/redo record for a batch of framework elements placed in a list: Redo appends each stored
 * element in stored order, and Undo removes each one again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Q_LCD.Model.UndoRedo.Data
{
    internal class UndoRedoAddIconElement : IUndoRedo
    {


        public UndoRedoAddIconElement(object sender, IList collections, List<FrameworkElement> elements, string name)
        {
            Sender = sender;
            Collections = collections;
            Elements = elements;
            Name = name;
        }

        /// <summary>
        /// Sender and Name are kept only for the caller; Redo and Undo use just the list and the
        /// elements.
        /// </summary>
        public object Sender { get; }
        public IList Collections { get; }
        public List<FrameworkElement> Elements { get; }
        public string Name { get; }
        public void Redo()
        {
            IList collections = Collections;
            foreach (FrameworkElement renderElement in Elements)
            {
                collections.Add(renderElement);
            }
        }

        public void Undo()
        {
            IList collections = Collections;
            foreach (FrameworkElement renderElement in Elements)
            {
                collections.Remove(renderElement);
            }
        }
    }
}
