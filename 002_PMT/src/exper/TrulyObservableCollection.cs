using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;


namespace NORDATIX
{
    /// <summary>
    /// This truly observable collection will update whenever the items itself is changed. 
    /// eg, less xbots, disabled, etc.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TrulyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection() : base() {
            // Listening to its own CollectionChanged is what hooks PropertyChanged on every item
            // added after construction, including the items added by the seeding constructor.
            this.CollectionChanged += FullObservableCollectionCollectionChanged;
        }

        /// <summary>
        /// This chains to this() rather than base(pItems) so the handler is attached first. Each
        /// Add then raises an Add event and hooks its item. The base list constructor copies items
        /// without raising events, so those items would never be hooked.
        /// </summary>
        public TrulyObservableCollection(IEnumerable<T> pItems) : this() {
            foreach (var item in pItems) {
                this.Add(item);
            }
        }

        /// <summary>
        /// The Replace raised by ItemPropertyChanged comes back through here with the same item in
        /// both NewItems and OldItems. A Move does the same. The add and the remove cancel out,
        /// leaving one subscription per item. Reset carries neither list, which is why ClearItems
        /// unhooks on its own.
        /// </summary>
        private void FullObservableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.NewItems != null) {
                foreach (Object item in e.NewItems) {
                    ((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;
                }
            }
            if (e.OldItems != null) {
                foreach (Object item in e.OldItems) {
                    ((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Clear raises Reset with no OldItems, so the handler above cannot unhook anything. Items
        /// must be detached here, before base.ClearItems empties this.Items, or cleared items would
        /// keep raising Replace on this collection.
        /// </summary>
        protected override void ClearItems() {
            foreach (T item in this.Items) {
                item.PropertyChanged -= ItemPropertyChanged;
            }
            base.ClearItems();
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Replacing an item with itself makes bound views refresh that row without changing
            // the contents. If the same item was added twice, it is subscribed twice. One property
            // change then raises two Replace events, both at the first index IndexOf finds.
            NotifyCollectionChangedEventArgs a = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, this.IndexOf((T)sender));
            OnCollectionChanged(a);
            // A Replace never changes Count.
            PropertyChangedEventArgs b = new PropertyChangedEventArgs("Count");//Update count just in case
            OnPropertyChanged(b);
        }
    }
    /// <summary>
    /// Represents color related customization for main window.
    /// </summary>
    internal class MainDisplayCustomizer : DependencyObject
    {
        #region Customization Properies

        /// <summary>
        /// Represents MainDisplay BackgroundColor.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(System.Windows.Media.Color), typeof(MainDisplayCustomizer),
            new PropertyMetadata(System.Windows.Media.Colors.Transparent));

        /// <summary>
        /// Represents X-Bot ForeColor.
        /// </summary>
        public static readonly DependencyProperty XBotTextColorProperty =
            DependencyProperty.Register("XBotTextColor", typeof(System.Windows.Media.Color), typeof(MainDisplayCustomizer),
            new PropertyMetadata(System.Windows.Media.Colors.Black));

        /// <summary>
        /// Represents Ready X-Bot BackgroundColor.
        /// </summary>
        public static readonly DependencyProperty XBotIdleColorProperty =
            DependencyProperty.Register("XBotIdleColor", typeof(System.Windows.Media.Color), typeof(MainDisplayCustomizer),
            new PropertyMetadata(System.Windows.Media.Colors.WhiteSmoke));

        /// <summary>
        /// Represents In-Motion X-Bot BackgroundColor.
        /// </summary>
        public static readonly DependencyProperty XBotMotionColorProperty =
            DependencyProperty.Register("XBotMotionColor", typeof(System.Windows.Media.Color), typeof(MainDisplayCustomizer),
            new PropertyMetadata(System.Windows.Media.Colors.WhiteSmoke));

        /// <summary>
        /// Represents Stopped X-Bot BackgroundColor.
        /// </summary>
        public static readonly DependencyProperty XBotStoppedObstacleColorProperty =
            DependencyProperty.Register("XBotStoppedObstacleColor", typeof(System.Windows.Media.Color), typeof(MainDisplayCustomizer),
            new PropertyMetadata(System.Windows.Media.Colors.Yellow));

        /// <summary>
        /// Represents Completed X-Bot BackgroundColor.
        /// </summary>
        public static readonly DependencyProperty XBotLandedColorProperty =
            DependencyProperty.Register("XBotLandedColor", typeof(System.Windows.Media.Color), typeof(MainDisplayCustomizer),
            new PropertyMetadata(System.Windows.Media.Colors.SteelBlue));

        /// <summary>
        /// Represents Disabled X-Bot BackgroundColor.
        /// </summary>
        public static readonly DependencyProperty XBotDisabledColorProperty =
            DependencyProperty.Register("XBotDisabledColor", typeof(System.Windows.Media.Color), typeof(MainDisplayCustomizer),
            new PropertyMetadata(System.Windows.Media.Colors.Gray));

        /// <summary>
        /// Represents Error X-Bot BackgroundColor.
        /// </summary>
        public static readonly DependencyProperty XBotErrorColorProperty =
            DependencyProperty.Register("XBotErrorColor", typeof(System.Windows.Media.Color), typeof(MainDisplayCustomizer),
            new PropertyMetadata(System.Windows.Media.Colors.DarkRed));

        /// <summary>
        /// Represents Discovering X-Bot BackgroundColor.
        /// </summary>
        public static readonly DependencyProperty XBotDiscoveringColorProperty =
            DependencyProperty.Register("XBotDiscoveringColor", typeof(System.Windows.Media.Color), typeof(MainDisplayCustomizer),
            new PropertyMetadata(System.Windows.Media.Colors.Gold));

        /// <summary>
        /// Represents X-Bot label's visibility.
        /// </summary>
        public static readonly DependencyProperty IsDisplayXBotLabelProperty =
            DependencyProperty.Register("IsDisplayXBotLabel", typeof(bool), typeof(MainDisplayCustomizer), new PropertyMetadata(false));

        /// <summary>
        /// Represents X-Bot display mode.
        /// </summary>
        public static readonly DependencyProperty IsDistinguishFlywayModelProperty =
            DependencyProperty.Register("IsDistinguishFlywayModel", typeof(bool), typeof(MainDisplayCustomizer), new PropertyMetadata(false));

        /// <summary>
        /// Represents the Console display for additional controller information.
        /// </summary>
        public static readonly DependencyProperty IsDisplayAdditionalVersionInfoProperty =
            DependencyProperty.Register("IsDisplayAdditionalVersionInfo", typeof(bool), typeof(MainDisplayCustomizer), new PropertyMetadata(false));

        /// <summary>
        /// Singleton instance of MainDisplayCustomizer class.
        /// </summary>
        public static MainDisplayCustomizer Instance { get; private set; }

        #endregion

        /// <summary>
        /// Static Constructor.
        /// </summary>
        static MainDisplayCustomizer()
        {
            // The single instance is created when the type is first touched. A DependencyObject
            // belongs to the thread that created it, and GetValue or SetValue from any other
            // thread throws.
            Instance = new MainDisplayCustomizer();
        }

        #region Properties -----------------------------------------------------

        /// <summary>
        /// Gets or sets BackgroundColor.
        /// </summary>
        public System.Windows.Media.Color BackgroundColor
        {
            // These wrappers only forward to the dependency properties. WPF bindings and XAML set
            // the value without calling them, so logic added here would be skipped.
            get { return (System.Windows.Media.Color)this.GetValue(BackgroundColorProperty); }
            set { this.SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets X-Bot ForeColor.
        /// </summary>
        public System.Windows.Media.Color XBotTextColor
        {
            get { return (System.Windows.Media.Color)this.GetValue(XBotTextColorProperty); }
            set { this.SetValue(XBotTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets Ready X-Bot BackgroundColor.
        /// </summary>
        public System.Windows.Media.Color XBotIdleColor
        {
            get { return (System.Windows.Media.Color)this.GetValue(XBotIdleColorProperty); }
            set { this.SetValue(XBotIdleColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets In-Motion X-Bot BackgroundColor.
        /// </summary>
        public System.Windows.Media.Color XBotMotionColor
        {
            // By default this is WhiteSmoke, the same as the idle colour, so moving and idle
            // X-Bots look alike until one is overridden.
            get { return (System.Windows.Media.Color)this.GetValue(XBotMotionColorProperty); }
            set { this.SetValue(XBotMotionColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets Routine Stopped X-Bot BackgroundColor.
        /// </summary>
        public System.Windows.Media.Color XBotStoppedObstacleColor
        {
            get { return (System.Windows.Media.Color)this.GetValue(XBotStoppedObstacleColorProperty); }
            set { this.SetValue(XBotStoppedObstacleColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets Completed X-Bot BackgroundColor.
        /// </summary>
        public System.Windows.Media.Color XBotLandedColor
        {
            get { return (System.Windows.Media.Color)this.GetValue(XBotLandedColorProperty); }
            set { this.SetValue(XBotLandedColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets Disabled X-Bot BackgroundColor.
        /// </summary>
        public System.Windows.Media.Color XBotDisabledColor
        {
            get { return (System.Windows.Media.Color)this.GetValue(XBotDisabledColorProperty); }
            set { this.SetValue(XBotDisabledColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets Error X-Bot BackgroundColor.
        /// </summary>
        public System.Windows.Media.Color XBotErrorColor
        {
            get { return (System.Windows.Media.Color)this.GetValue(XBotErrorColorProperty); }
            set { this.SetValue(XBotErrorColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets Discovering X-Bot BackgroundColor.
        /// </summary>
        public System.Windows.Media.Color XBotDiscoveringColor
        {
            get { return (System.Windows.Media.Color)this.GetValue(XBotDiscoveringColorProperty); }
            set { this.SetValue(XBotDiscoveringColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets X-Bot label's visibility.
        /// </summary>
        public bool IsDisplayXBotLabel
        {
            get { return (bool)this.GetValue(IsDisplayXBotLabelProperty); }
            set { this.SetValue(IsDisplayXBotLabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets X-Bot display mode.
        /// </summary>
        public bool IsDistinguishFlywayModel
        {
            get { return (bool)this.GetValue(IsDistinguishFlywayModelProperty); }
            set { this.SetValue(IsDistinguishFlywayModelProperty, value); }
        }

        /// <summary>
        /// Gets or sets additional version power PMC display setting.
        /// </summary>
        public bool IsDisplayAdditionalVersionInfo
        {
            get { return (bool)this.GetValue(IsDisplayAdditionalVersionInfoProperty); }
            set { this.SetValue(IsDisplayAdditionalVersionInfoProperty, value); }
        }

        #endregion
    }
}
