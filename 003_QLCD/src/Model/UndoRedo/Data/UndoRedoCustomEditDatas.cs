/*
 * Property-level undo record for an object edited in a custom segment editor. Each tuple holds a
 * property name, the old value and the new value; Undo writes every old value and Redo every new
 * value onto the instance by reflection, in list order, and then the segment's CustomSegmentModel
 * is marked dirty.
 */
using System.Collections.Generic;
using Q_LCD.Model.SegmentModel;
using Q_LCD.View;
using Q_LCD.ViewModel;

namespace Q_LCD.Model.UndoRedo.Data
{
    internal class UndoRedoCustomEditDatas<T> : IUndoRedo
    {
        private readonly List<System.Tuple<string, object, object>> _propertyAndValues;
        private readonly T _instance;


        public UndoRedoCustomEditDatas(object sender, List<System.Tuple<string, object, object>> propertyAndValues,
            T instance, CustomSegment customSegment, string name)
        {
            _instance = instance;
            _propertyAndValues = propertyAndValues;
            Name = name;
            Sender = sender;
            CustomSegment = customSegment;

        }

        public object Sender { get; }
        public string Name { get; private set;}
        public CustomSegment CustomSegment { get; private set; }

        public void Undo()
        {
            List<System.Tuple<string, object, object>> propertyAndValues = _propertyAndValues;
            // For a PanelSourceModel edited from CustomSegmentEditViewModel, IsUndoPanelSize is
            // set to true before any property is written.
            if (_instance is PanelSourceModel && Sender is CustomSegmentEditViewModel)
            {
                (Sender as CustomSegmentEditViewModel).IsUndoPanelSize = true;
            }

            
            foreach (System.Tuple<string, object, object> propertyAndValue in propertyAndValues)
            {
                // GetProperty uses the runtime type; a name that is not found is skipped by the
                // null check, while a value of the wrong type makes SetValue throw. Example:
                // ("Width", 10, 20) sets Width to 10 here and to 20 in Redo.
                _instance.GetType().GetProperty(propertyAndValue.Item1)?.SetValue(_instance, propertyAndValue.Item2, null);
                
            }
            // The direct cast throws if DataContext holds another type; a null DataContext ends
            // the method without marking anything dirty.
            var customSegmentModel = (CustomSegmentModel)CustomSegment.DataContext;
            if(customSegmentModel==null)
                return;
            customSegmentModel.IsDirty = true;
        }

        public void Redo()
        {
            List<System.Tuple<string, object, object>> propertyAndValues = _propertyAndValues;
            if (_instance is PanelSourceModel && Sender is CustomSegmentEditViewModel)
            {
                (Sender as CustomSegmentEditViewModel).IsUndoPanelSize = true;
            }
            foreach (System.Tuple<string, object, object> propertyAndValue in propertyAndValues)
            {
                _instance.GetType().GetProperty(propertyAndValue.Item1)?.SetValue(_instance, propertyAndValue.Item3, null);
            }
            var customSegmentModel = (CustomSegmentModel)CustomSegment.DataContext;
            if (customSegmentModel == null)
                return;
            customSegmentModel.IsDirty = true;
        }
    }
}
