/*
 * A bindable holder for a tree's node collection, one selected node and an Id. Id and SelectedNode
 * raise PropertyChanged on every assignment, even of an equal value, while ImageNodeInfo does not.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using ZendaRa.Model;

namespace ZendaRa.ViewModel
{
    public class ItemsArbolSyncViewModel : INotifyPropertyChanged
    {
        #region Fields

        string _id;

        private ObservableCollection<ItemsArbolSync> imageNodeInfo;

        private ItemsArbolSync _selectedNode;
        #endregion

        #region Properties
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {

                _id = value;
                OnPropertyChanged("Id");

            }
        }

        /// <summary>
        /// Replacing the collection raises no PropertyChanged. Adds and removals inside it are
        /// reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<ItemsArbolSync> ImageNodeInfo
        {
            get
            {
                return imageNodeInfo;
            }
            set
            {
                imageNodeInfo = value;
            }
        }

        /// <summary>
        /// SelectedNode accepts null, and null is announced like any other value.
        /// </summary>
        public ItemsArbolSync SelectedNode
        {
            get
            {
                return _selectedNode;
            }
            set
            {
                _selectedNode = value;
                OnPropertyChanged("SelectedNode");
            }
        }
        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;


        void OnPropertyChanged(string property)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
