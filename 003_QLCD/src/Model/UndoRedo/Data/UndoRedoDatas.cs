/*
 * Generic property undo record: each tuple holds a property name, its old value and its new value,
 * and Undo writes the old values while Redo writes the new ones onto the instance by reflection,
 * in list order.
 */
using System.Collections.Generic;

namespace Q_LCD.Model.UndoRedo.Data
{
    internal class UndoRedoDatas<T> : IUndoRedo
    {
        private readonly List<System.Tuple<string, object, object>> _propertyAndValues;
        private readonly T _instance;


        public UndoRedoDatas(object sender, List<System.Tuple<string, object, object>> propertyAndValues,
            T instance, string name)
        {
            _instance = instance;
            _propertyAndValues = propertyAndValues;
            Name = name;
            Sender = sender;
        }

        public object Sender { get; }
        public string Name { get; private set;}

        public void Undo()
        {
            foreach (System.Tuple<string, object, object> propertyAndValue in _propertyAndValues)
            {
                // A property name missing from the runtime type is skipped; a null instance or a
                // value of the wrong type throws.
                _instance.GetType().GetProperty(propertyAndValue.Item1)?.SetValue(_instance, propertyAndValue.Item2, null);
            }
        }

        public void Redo()
        {
            foreach (System.Tuple<string, object, object> propertyAndValue in _propertyAndValues)
            {
                _instance.GetType().GetProperty(propertyAndValue.Item1)?.SetValue(_instance, propertyAndValue.Item3, null);
            }

        }
    }
}
