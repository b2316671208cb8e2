/*
 * Lets a window opt into the main window's key handling. When IsHockKey is true on a Window, its
 * PreviewKeyDown is routed to MainWindow.HockKeyBehavior_PreviewKeyDown once the window has
 * loaded. The subscription waits for Loaded rather than happening when the property changes, and
 * it needs Application.Current.MainWindow to be a MainWindow at that time.
 */
namespace MAWorks.Presentation
{
    using System.Windows;

    public class HockKeyBehavior
    {
        #region IsHockKey 附加依赖属性

        /// <summary>
        /// Defaults to false; on a FrameworkElement that is not a Window, setting it attaches a
        /// Loaded handler that returns without doing anything.
        /// </summary>
        public static readonly DependencyProperty IsHockKeyProperty =
            DependencyProperty.RegisterAttached("IsHockKey", typeof(bool), typeof(HockKeyBehavior), new UIPropertyMetadata(false, HockKeyBehavior.IsHockKeyChanged));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static bool GetIsHockKey(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsHockKeyProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static void SetIsHockKey(DependencyObject obj, bool value)
        {
            obj.SetValue(IsHockKeyProperty, value);
        }

        #endregion

        #region 依赖属性变化处理方法

        private static void IsHockKeyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement target = sender as FrameworkElement;
            if (target == null)
            {
                return;
            }

            // Unsubscribing and then resubscribing only when the value is true keeps a single
            // Loaded handler across repeated sets, and setting false removes it.
            target.Loaded -= FrameworkElement_Loaded;
            bool newValue = (bool)e.NewValue;
            if (newValue)
            {
                target.Loaded += FrameworkElement_Loaded;
            }
        }

        private static void FrameworkElement_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow win = Application.Current.MainWindow as MainWindow;
            if (win == null)
            {
                return;
            }

            Window frm = sender as Window;
            if (frm == null)
            {
                return;
            }

            // Removing before adding means a repeated Loaded event still leaves only one
            // PreviewKeyDown subscription.
            frm.PreviewKeyDown -= win.HockKeyBehavior_PreviewKeyDown;
            frm.PreviewKeyDown += win.HockKeyBehavior_PreviewKeyDown;
        }

        #endregion
    }
}
