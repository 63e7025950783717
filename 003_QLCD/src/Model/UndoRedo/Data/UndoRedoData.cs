/*
 * Records one property change on a single object and replays it by reflection: Undo writes the
 * stored old value back into the named property and Redo writes the new value. Sender and Name are
 * not used by either method.
 */
namespace Q_LCD.Model.UndoRedo.Data {
    /// <summary>
    /// Undo/RedoするためのClass
    /// </summary>
    internal class UndoRedoData<T> : IUndoRedo {
        private readonly object _oldValue;

        private readonly object _newValue;

        private readonly string _property;

        private readonly T  _instance;

        /// <summary>
        /// Without a separate name argument, the property name also serves as the display Name.
        /// </summary>
        public UndoRedoData(object sender, string property, T instance, object oldValue, object newValue) : this(sender, property, instance, oldValue, newValue, property) {
        }

        public UndoRedoData(object sender, string property, T instance, object oldValue, object newValue, string name) {
            this._instance = instance;
            this._property = property;
            this._oldValue = oldValue;
            this._newValue = newValue;
            this.Name = name;
            this.Sender = sender;
        }

        public object Sender { get; }


        public string Name {
            get;
            private set;
        }

        #region ユーザメソッド
        public void Undo() {
            // The property is looked up on the instance's runtime type, not on T, so it must exist
            // there as a public settable instance property.
            this._instance.GetType().GetProperty(this._property).SetValue(this._instance, this._oldValue, null);
        }

        public void Redo() {
            this._instance.GetType().GetProperty(this._property).SetValue(this._instance, this._newValue, null);
        }
        #endregion
    }
}
