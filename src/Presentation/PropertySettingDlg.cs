/*
 * Hosts a modal property editor: a content object supplies a panel whose headered sections are
 * rewrapped as expanders, and a side help area follows the focused control's tag. Its own
 * DialogResult hides the Window one, starts null on each ShowDialog, becomes true only through OK
 * and false on any other close. The Closing handler saves size and splitter position into the
 * assigned config, then calls the OnWindowClosing hook; with IsEnableClose false it hides instead
 * of closing, which ForceClose overrides.
 */
namespace MAWorks.Presentation
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Media;
  using MAWorks.Data;
  using MAWorks.Function;
  using MAWorks.Function.Common;

  /// <summary>
  /// PropertySettingDlg.xaml の相互作用ロジック
  /// </summary>
  public partial class PropertySettingDlg : Window
  {
    #region クラスメンバ変数定義

    //!  プロパティ設定Panelリスト
    protected Dictionary<object,Expander> PropertyPanels = new Dictionary<object, Expander>();

    /// <summary>
    /// Backs the hiding DialogResult; because the property is declared new, setting it never
    /// touches Window.DialogResult, so OK closes through Close() explicitly.
    /// </summary>
    private bool? _DialogResult = null;

    //!  ダイアログ閉じ可否
    protected bool IsEnableClose = true;

    //!  ダイアログ閉じ済みフラグ
    private bool IsClosed = false;
    #endregion

    #region プロパティ定義

    /// <summary>
    /// ダイアログのリザルト取得
    /// </summary>
    public new bool? DialogResult
    {
      get { return _DialogResult; }
      private set { _DialogResult = value; }
    }

    //!  ダイアログのコンテンツ
    protected IPropertySettingDlgContent DlgContent { get; private set; }

    private CPropertyDialogConfig _DlgConfig = null;

    //!  プロパティダイアログ設定
    public CPropertyDialogConfig DlgConfig
    {
      get { return _DlgConfig; }
      // Assigning a non-null config resizes the window at once; the same object later receives the
      // geometry when the dialog closes.
      set
      {
        _DlgConfig = value;
        if (_DlgConfig != null)
        {
          this.SetDialogConfig(_DlgConfig);
        }
      }
    }

    #endregion

    #region コンストラクタ・デストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    private PropertySettingDlg()
    {
      this.InitializeComponent();
      this.PropertyPanels.Clear();
      this.DlgContent = null;
      this._DlgConfig = null;
      this.DialogResult = null;
      this.IsEnableClose = true;
      this.IsClosed = false;
    }

    //!  コンストラクタ
    protected PropertySettingDlg( IPropertySettingDlgContent in_DlgContent )
      : this()
    {
      // A null content raises PARAM_ERR before any panel is built.
      if (in_DlgContent == null)
      {
        CMAException.ThrowMAException( MAWErrorCode.PARAM_ERR );
      }
      this.SetDialogContent( in_DlgContent );
    }
    #endregion

    #region メソッド定義

    /// <summary>
    /// ダイアログ表示
    /// </summary>
    /// <returns></returns>
    public new bool? ShowDialog()
    {
      try
      {
        // Reset on each call so a result left from an earlier showing of a hidden window is not
        // returned.
        this.DialogResult = null;
        base.ShowDialog();
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
      finally
      {
        // Turns an unset result into false, so a call that completes returns true or false, never
        // null.
        if (this.DialogResult == null)
        {
          this.DialogResult = false;
        }
      }
      return this.DialogResult;
    }

    //! ダイアログのコンテンツを設定
    private void SetDialogContent( IPropertySettingDlgContent in_DlgContent )
    {
      string HelpFilePath = null;
      try
      {
        // Both the content and its panel are required; if either is missing, PARAM_ERR is raised.
        if (( in_DlgContent == null ) ||
            ( in_DlgContent.PropertyPanel == null ))
        {
          CMAException.ThrowMAException( MAWErrorCode.PARAM_ERR );
        }
        this.DlgContent = in_DlgContent;
        this.Title = this.DlgContent.PropertyTitle;

        foreach(FrameworkElement OriginalPanel in in_DlgContent.PropertyPanel.Children )
        {
          // Only headered children are shown; other children of the panel are skipped.
          if( OriginalPanel as HeaderedContentControl != null )
          {
            //!  プロパティ設定PanelをExpanderでラップ
            Expander WrappedPanel = new Expander() {
              BorderBrush = new SolidColorBrush( Colors.LightGray ),
              Margin = new Thickness( 5.0 ),
              Padding = new Thickness( 5.0 ),
              IsExpanded = true,
            };
            // Header and Content are cleared on the original before being given to the expander,
            // since a WPF element can have only one logical parent.
            object Header = ( OriginalPanel as HeaderedContentControl ).Header;
            ( OriginalPanel as HeaderedContentControl ).Header = null;
            object Content = ( OriginalPanel as HeaderedContentControl ).Content;
            ( OriginalPanel as HeaderedContentControl ).Content = null;
            OriginalPanel.UpdateLayout();
            WrappedPanel.Header = Header;
            WrappedPanel.Content = Content;
            // The tag is the help keyword; it stays on the expander so the focus handler's tree
            // walk can find it.
            WrappedPanel.Tag = ( OriginalPanel as HeaderedContentControl ).Tag;
            // The first tagged section with a non-empty help path sets the initial help page; if
            // the first returns "", the path resets to null and the next tagged section is tried.
            if (( HelpFilePath == null ) &&
                ( WrappedPanel.Tag is string ))
            {
              HelpFilePath = CFunctionManager.GetInstance().GetHelpFilePath( this.DlgContent.HelpType, WrappedPanel.Tag as string );
              if (HelpFilePath == "")
              {
                HelpFilePath = null;
              }
              else
              {
                Uri HelpFileLink = new Uri( HelpFilePath );
                this.uiHelpArea.Source = HelpFileLink;
              }
            }
            // Disabled sections start collapsed.
            if (OriginalPanel.IsEnabled == false)
            {
              WrappedPanel.IsExpanded = false;
            }
            this.uiPropertyArea.Children.Add( WrappedPanel );
            // Keyed by the original panel, so each content section maps to the expander that now
            // displays it.
            this.PropertyPanels[OriginalPanel] = WrappedPanel;
          }
        }
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    //! ダイアログの設定情報設定
    private void SetDialogConfig( CPropertyDialogConfig in_DlgCfg )
    {
      try
      {
        this.Height = in_DlgCfg.Height;
        this.Width = in_DlgCfg.Width;
        // SeparatePos becomes the property column's width in pixels, setting the split between
        // editor and help area.
        this.uiPropertyAreaColumn.Width = new GridLength( in_DlgCfg.SeparatePos );
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    //! ダイアログの設定情報取得
    private void GetDialogConfig ( ref CPropertyDialogConfig io_DlgCfg )
    {
      try
      {
        io_DlgCfg.Height = this.Height;
        io_DlgCfg.Width = this.Width;
        // Only the column's numeric Value is stored, which SetDialogConfig later restores as a
        // pixel width.
        io_DlgCfg.SeparatePos = this.uiPropertyAreaColumn.Width.Value;
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    /// <summary>
    /// 設定ダイアログに表示するデータを設定する
    /// </summary>
    /// <param name="in_PropertyData">出力データ</param>
    public void SetPropertyData( object in_PropertyData )
    {
      try
      {
        if (this.DlgContent == null)
        {
          CMAException.ThrowMAException( MAWErrorCode.NG );
        }
        this.DlgContent.SetPropertyData( in_PropertyData );
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    /// <summary>
    /// 設定ダイアログで設定したデータを取得する
    /// </summary>
    /// <param name="io_PropertyData">入力データ</param>
    public void GetPropertyData( ref object io_PropertyData )
    {
      try
      {
        if (this.DlgContent == null)
        {
          CMAException.ThrowMAException( MAWErrorCode.NG );
        }
        // The content fills or replaces the caller's object through the ref parameter.
        this.DlgContent.GetPropertyData( ref io_PropertyData );
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    /// <summary>
    /// OKボタンのクリックイベント
    /// </summary>
    /// <param name="in_sender"></param>
    /// <param name="in_e"></param>
    private void uiOkButton_Click( object in_sender
                                 , RoutedEventArgs in_e )
    {
      try
      {
        this.OnOKButtonClick();
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    //!  OKボタンのクリック時の処理
    protected virtual void OnOKButtonClick()
    {
      try
      {
        // The content decides whether OK may close; when it refuses, the dialog stays open and the
        // result is unchanged.
        if (this.DlgContent.IsCanOKClose() == true)
        {
          // Set before Close so the Closing handler keeps true instead of defaulting to false, and
          // OnWindowClosing sees the OK.
          this.DialogResult = true;
          this.Close();
        }
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    /// <summary>
    /// ダイアログクローズ前処理
    /// </summary>
    /// <param name="in_sender"></param>
    /// <param name="in_e"></param>
    private void PropertySettingDlg_Closing( object in_sender
                                           , CancelEventArgs in_e )
    {
      try
      {
        if (in_e.Cancel == false)
        {
          // Reaching here without OK, e.g. through the title bar close button, records false.
          if (this.DialogResult == null)
          {
            this.DialogResult = false;
          }
          if (this._DlgConfig != null)
          {
            this.GetDialogConfig( ref this._DlgConfig );
          }
          // Runs after the result and geometry are final, so overrides can decide from
          // DialogResult whether to read back data.
          this.OnWindowClosing();
          // A non-closable dialog cancels the close and hides, so the window and its content stay
          // alive and can be shown again.
          if (this.IsEnableClose == false)
          {
            in_e.Cancel = true;
            this.Hide();
          }
        }
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    //!  ウィンドウのクローズ時処理
    protected virtual void OnWindowClosing()
    {
    }

    /// <summary>
    /// 設定領域のフォーカス取得イベント
    /// </summary>
    /// <param name="in_sender"></param>
    /// <param name="in_e"></param>
    private void uiPropertyArea_GotFocus( object in_sender
                                        , RoutedEventArgs in_e )
    {
      string HelpFilePath = "";
      try
      {
        FrameworkElement Control = in_e.OriginalSource as FrameworkElement;
        // Walks up the visual tree from the focused element to the first ancestor with a string
        // tag, stopping at the property area; e.g. a text box in a tagged expander resolves to
        // that expander's keyword.
        while (Control != null)
        {
          if (Control == this.uiPropertyArea)
          {
            break;
          }
          string HelpKeyword = Control.Tag as string;
          if (HelpKeyword == null)
          {
            Control = VisualTreeHelper.GetParent( Control ) as FrameworkElement;
          }
          else
          {
            HelpFilePath = CFunctionManager.GetInstance().GetHelpFilePath( this.DlgContent.HelpType, HelpKeyword );
            break;
          }
        }
        // An empty path, from no tagged ancestor or no help file, leaves the help page as it is.
        if (HelpFilePath != "")
        {
          Uri HelpFileLink = new Uri( HelpFilePath );
          // Navigates only when the local file differs, so moving focus within one section does
          // not reload the page.
          if (( this.uiHelpArea.Source == null ) ||
              ( HelpFileLink.LocalPath != this.uiHelpArea.Source.LocalPath ))
          {
            this.uiHelpArea.Source = HelpFileLink;
          }
        }
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    /// <summary>
    /// 設定領域のフォーカス解除イベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void uiPropertyArea_LostFocus( object sender
                                         , RoutedEventArgs e )
    {
      try
      {
        // Each focus loss inside the property area runs the content's value check.
        this.DlgContent.CheckValue();
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    /// <summary>
    /// ダイアログの強制クローズ
    /// </summary>
    public void ForceClose()
    {
      try
      {
        // Returns once the Closed event has fired, so a second call does nothing.
        if (this.IsClosed == true)
        {
          return;
        }
        // Turning off the hide mode lets the Closing handler really close the window.
        this.IsEnableClose = true;
        this.Close();
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }

    //! ダイアログのクローズ後処理
    private void PropertySettingDlg_Closed( object in_sender
                                          , EventArgs in_e )
    {
      try
      {
        this.IsClosed = true;
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }
    #endregion
  }
}
