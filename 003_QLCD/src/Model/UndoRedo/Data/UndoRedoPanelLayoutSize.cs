/*
 * Undoes and redoes a panel size change together with the element property changes that went with
 * it. Element entries hold the model, property name, old value and new value; the panel entry
 * holds a property name and its old and new size as double. Both directions set the element
 * properties first and the panel property last.
 */
using System;
using System.Collections.Generic;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;

namespace Q_LCD.Model.UndoRedo.Data {
    internal class UndoRedoPanelLayoutSize : IUndoRedo {
        public UndoRedoPanelLayoutSize(object sender, IconBaseSimulatorModel model, Tuple<string, double, double> panelPropertyValue, List<Tuple<AbstractSegmentModel, string, object, object>> elementProperty, string actionName) {
            this.Sender                   = sender;
            this.Model                    = model;
            this.ElementPropertyAndValues = elementProperty;
            this.PanelPorperty            = panelPropertyValue;
            this.Name                     = actionName;
        }

        public object Sender { get; private set; }
        public List<Tuple<AbstractSegmentModel, string, object, object>> ElementPropertyAndValues { get; private set; }
        public Tuple<string, double, double> PanelPorperty { get; private set; }
        public IconBaseSimulatorModel Model { get; private set; }
        public string Name { get; private set; }

        public void Redo() {
            foreach (var value in this.ElementPropertyAndValues) {
                var model = value.Item1;
                model.GetType().GetProperty(value.Item2)?.SetValue(model, value.Item4, null);
            }
            // The boxed double is written as is, so the panel property must accept a double; a
            // property not found by name is skipped.
            this.Model.GetType().GetProperty(this.PanelPorperty.Item1)?.SetValue(Model, this.PanelPorperty.Item3, null);
        }

        public void Undo() {
            foreach (var value in this.ElementPropertyAndValues) {
                var model = value.Item1;
                model.GetType().GetProperty(value.Item2)?.SetValue(model, value.Item3, null);
            }
            this.Model.GetType().GetProperty(this.PanelPorperty.Item1)?.SetValue(this.Model, this.PanelPorperty.Item2, null);
        }
    }
}
