/*
 * Shows the application's configuration in a property dialog. It loads its stored size and
 * splitter position and the current config when constructed, and writes edits back when it closes.
 */
namespace MAWorks.Presentation.PropertySetting
{
  using System;
  using MAWorks.Data;
  using MAWorks.Function;
  using MAWorks.Function.Common;

  /// <summary>
  /// 設定ダイアログ
  /// </summary>
  public class ConfigDlg : PropertySettingDlg
  {
    #region クラスメンバ変数定義
    #endregion

    #region プロパティ定義
    #endregion

    #region コンストラクタ・デストラクタ

    public ConfigDlg()
      : base( new ConfigDlgContent() )
    {
      this.DlgConfig = CData.GetInstance().Setting.WindowConfig.ConfigDlgConfig;
      this.SetPropertyData( CData.GetInstance().Setting.Config );
    }
    #endregion

    #region メソッド定義

    //! ウィンドウのクローズ時処理
    protected override void OnWindowClosing()
    {
      try
      {
        // Only an OK close gets here; any other close leaves the result false and discards the
        // edits.
        if (this.DialogResult == true)
        {
          object Config = CData.GetInstance().Setting.Config;
          this.GetPropertyData( ref Config );
        }
      }
      catch (Exception ex)
      {
        CMAException.ThrowException( ex );
      }
    }
    #endregion
  }
}
