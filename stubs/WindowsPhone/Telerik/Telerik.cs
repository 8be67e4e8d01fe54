// Stand-in for Telerik RadControls for Windows Phone: the view model base, busy indicator, window and
// data-bound list box that the app uses.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class RadBusyIndicator : ContentControl
    {
        public bool IsRunning { get; set; }
    }

    /// <summary>
    /// Its content shows only while it is open.
    /// </summary>
    public class RadWindow : ContentControl
    {
        public bool IsOpen { get; set; }
    }

    public class ListBoxItemTapEventArgs : EventArgs
    {
        public ListBoxItemTapEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }

    /// <summary>
    /// Makes one ItemTemplate a item of ItemsSource, again whenever the collection changes.
    /// </summary>
    public class RadDataBoundListBox : Control
    {
        private IEnumerable _itemsSource;
        private DataTemplate _itemTemplate;

        public DataTemplate ItemTemplate
        {
            get { return _itemTemplate; }
            set
            {
                _itemTemplate = value;
                ItemsChanged(this, null);
            }
        }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                if (_itemsSource is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)_itemsSource).CollectionChanged -= ItemsChanged;
                }
                _itemsSource = value;
                if (value is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)value).CollectionChanged += ItemsChanged;
                }
                ItemsChanged(this, null);
            }
        }

        public event EventHandler<ListBoxItemTapEventArgs> ItemTap;

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Elements.ToList().ForEach(Detach);
            if (_itemTemplate == null || _itemsSource == null)
            {
                return;
            }
            foreach (var item in _itemsSource)
            {
                var element = (FrameworkElement)_itemTemplate.LoadContent();
                element.DataContext = item;
                Attach(element);
            }
        }

        internal void Tap(FrameworkElement item)
        {
            if (ItemTap != null)
            {
                ItemTap(this, new ListBoxItemTapEventArgs(item));
            }
        }
    }
}

namespace Telerik.Windows.Controls.Input
{
    /// <summary>
    /// Nothing of this namespace is used; this type keeps it, so that the code\'s using compiles.
    /// </summary>
    internal static class Imported
    {
    }
}

namespace Telerik.Windows.Controls.Primitives
{
    /// <summary>
    /// Nothing of this namespace is used; this type keeps it, so that the code\'s using compiles.
    /// </summary>
    internal static class Imported
    {
    }
}
