/*
 * Replays property changes on many segment models at once by reflection. Each model maps to tuples
 * of property name, old value and new value; Redo writes every new value and Undo every old value,
 * walking models and tuples in the same order both ways.
 */
using System;
using System.Collections.Generic;
using Q_LCD.Model.SegmentModel;

namespace Q_LCD.Model.UndoRedo.Data {
    internal class UndoRedoMultiIconDatas : IUndoRedo {
        public UndoRedoMultiIconDatas(object sender, Dictionary<AbstractSegmentModel, List<Tuple<string, object, object>>> models, string actionName) {
            Sender = sender;
            Models = models;
            Name = actionName;
        }

        public object Sender { get; private set; }
        public Dictionary<AbstractSegmentModel, List<Tuple<string, object, object>>> Models { get; private set; }
        public string Name { get; private set; }

        public void Redo() {
            foreach (var keyValue in Models) {
                AbstractSegmentModel model = keyValue.Key;
                foreach (var propertyvalue in keyValue.Value) {
                    // A name for which the model's runtime type has no public property is skipped
                    // without error, because of the null-conditional call.
                    model.GetType().GetProperty(propertyvalue.Item1)?.SetValue(model, propertyvalue.Item3, null);
                }
            }
        }

        public void Undo() {
            foreach (var keyValue in Models) {
                AbstractSegmentModel model = keyValue.Key;
                foreach (var propertyvalue in keyValue.Value) {
                    model.GetType().GetProperty(propertyvalue.Item1)?.SetValue(model, propertyvalue.Item2, null);
                }
            }
        }
    }
}
