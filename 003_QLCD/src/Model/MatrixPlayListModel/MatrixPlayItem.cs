/*
 * Observable playlist entry holding a name, a selection flag, a list of time spans and its
 * sentences. Both collections start empty. Every setter raises its notification even when the
 * value is unchanged.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using System.Windows;
namespace Q_LCD.Model.MatrixPlayListModel
{
    public class MatrixPlayItem : ObservableObject
    {


        #region 变量


        private string _name;
        private bool _isSelected;
        private ObservableCollection<double> _allTimeSpan = new ObservableCollection<double>();
        private ObservableCollection<MatrixPlaySentence> _sentece = new ObservableCollection<MatrixPlaySentence>();

        #endregion
        #region 属性


 

        public string Name
        {
            get { return this._name; }
            set
            {
                this._name = value;
                this.RaisePropertyChanged("Name");
            }
        }




        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }




        public ObservableCollection<double> AllTimeSpan
        {
            get { return this._allTimeSpan; }
            set
            {
                // Replacing the whole collection notifies here, while adding or removing items is
                // reported by the ObservableCollection itself. Code still holding the old instance
                // keeps a detached collection after a swap.
                this._allTimeSpan = value;
                this.RaisePropertyChanged("AllTimeSpan");
            }
        }


        public ObservableCollection<MatrixPlaySentence> Sentence
        {
            get { return this._sentece; }
            set
            {
                this._sentece = value;
                this.RaisePropertyChanged("Sentence");
            }
        }

        #endregion
    }
}
