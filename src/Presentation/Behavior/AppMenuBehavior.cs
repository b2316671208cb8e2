/*
 * Shows helper text in the main window's auxiliary area while an application-menu item has
 * keyboard focus. Setting AuxiliaryTitle on a RibbonApplicationMenuItem attaches focus handlers to
 * it. On focus, the handler reads both AuxiliaryTitle and AuxiliaryDescription and passes them to
 * MainWindow.SetAppMenuAuxiliaryInfo; on focus loss, it passes two nulls. AuxiliaryDescription has
 * no change callback, so only the title decides whether the handlers are attached, and a
 * description set without a title is never shown.
 */
namespace MAWorks.Presentation
{
    using System.Windows;

    using System.Windows.Controls.Ribbon;

    public class AppMenuBehavior
    {
        #region AuxiliaryTitle 附加依赖属性

        /// <summary>
        /// Defaults to null; its change callback is what wires up the focus handlers, so an item
        /// needs a non-null title before it can update the auxiliary area.
        /// </summary>
        public static readonly DependencyProperty AuxiliaryTitleProperty =
            DependencyProperty.RegisterAttached("AuxiliaryTitle", typeof(string), typeof(AppMenuBehavior), new UIPropertyMetadata(null, AppMenuBehavior.AuxiliaryTitleChanged));

        [AttachedPropertyBrowsableForType(typeof(RibbonApplicationMenuItem))]
        public static string GetAuxiliaryTitle(DependencyObject obj)
        {
            return (string)obj.GetValue(AuxiliaryTitleProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(RibbonApplicationMenuItem))]
        public static void SetAuxiliaryTitle(DependencyObject obj, string value)
        {
            obj.SetValue(AuxiliaryTitleProperty, value);
        }

        #endregion

        #region AuxiliaryDescription 附加依赖属性

        /// <summary>
        /// Only the focus handler reads this value, so the description shown is whatever is set at
        /// the moment focus arrives.
        /// </summary>
        public static readonly DependencyProperty AuxiliaryDescriptionProperty =
            DependencyProperty.RegisterAttached("AuxiliaryDescription", typeof(string), typeof(AppMenuBehavior), new UIPropertyMetadata((PropertyChangedCallback)null));

        [AttachedPropertyBrowsableForType(typeof(RibbonApplicationMenuItem))]
        public static string GetAuxiliaryDescription(DependencyObject obj)
        {
            return (string)obj.GetValue(AuxiliaryDescriptionProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(RibbonApplicationMenuItem))]
        public static void SetAuxiliaryDescription(DependencyObject obj, string value)
        {
            obj.SetValue(AuxiliaryDescriptionProperty, value);
        }

        #endregion

        #region 依赖属性变化处理方法

        /// <summary>
        /// Targets that are not RibbonApplicationMenuItem are ignored, so setting the property
        /// elsewhere has no effect.
        /// </summary>
        private static void AuxiliaryTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RibbonApplicationMenuItem target = sender as RibbonApplicationMenuItem;
            if (target == null)
            {
                return;
            }

            // Removing before adding keeps exactly one subscription per item: setting the title to
            // "A" and then "B" would otherwise attach each handler twice, and setting it back to
            // null leaves none.
            target.GotFocus -= AppMenuBehavior.RibbonApplicationMenuItem_GotFocus;
            target.LostFocus -= AppMenuBehavior.RibbonApplicationMenuItem_LostFocus;
            if (e.NewValue != null)
            {
                target.GotFocus += AppMenuBehavior.RibbonApplicationMenuItem_GotFocus;
                target.LostFocus += AppMenuBehavior.RibbonApplicationMenuItem_LostFocus;
            }
        }

        /// <summary>
        /// Passes the focused item's title and description to the main window, which displays them.
        /// </summary>
        private static void RibbonApplicationMenuItem_GotFocus(object sender, RoutedEventArgs e)
        {
            RibbonApplicationMenuItem target = sender as RibbonApplicationMenuItem;
            if (target == null)
            {
                return;
            }

            // If the application's main window is not a MainWindow at this moment, the focus
            // change is silently ignored.
            MainWindow win = Application.Current.MainWindow as MainWindow;
            if (win == null)
            {
                return;
            }

            // 获取依赖属性值，辅助区显示它
            win.SetAppMenuAuxiliaryInfo(AppMenuBehavior.GetAuxiliaryTitle(target), AppMenuBehavior.GetAuxiliaryDescription(target));
        }

        /// <summary>
        /// Clears the auxiliary area by passing null for both values, whichever item last filled
        /// it.
        /// </summary>
        private static void RibbonApplicationMenuItem_LostFocus(object sender, RoutedEventArgs e)
        {
            RibbonApplicationMenuItem target = sender as RibbonApplicationMenuItem;
            if (target == null)
            {
                return;
            }

            MainWindow win = Application.Current.MainWindow as MainWindow;
            if (win == null)
            {
                return;
            }

            // 还原辅助区显示
            win.SetAppMenuAuxiliaryInfo(null, null);
        }

        #endregion
    }
}
