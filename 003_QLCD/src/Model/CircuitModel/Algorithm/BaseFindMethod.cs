using System.ComponentModel;

namespace Q_LCD.Model.CircuitModel.Algorithm
{
    /// <summary>
    /// A routing algorithm: finds the wire for its FindPathConfig.
    /// </summary>
    internal abstract class BaseFindMethod
    {
        /// <summary>
        /// Where set, a cancellation on it stops the search.
        /// </summary>
        public BackgroundWorker BackgroundWorker { get; set; }

        public abstract ConnectedInfo FindPath(bool isAccuracy = false);
    }
}
