/*
 * Servo unit definition dialog built on the shared property dialog, restoring its own stored
 * geometry and exposing the content's servo I/O flag; its constructor loads no property data
 * itself.
 */
namespace MAWorks.Presentation.PropertySetting
{
  using System.Windows;
  using System.Windows.Controls;
  using MAWorks.Data;
  using MAWorks.Function;
  using MAWorks.Function.Common;

  /// <summary>
  /// サーボユニット定義ダイアログ
  /// </summary>
  public class ServoUnitDefDlg : PropertySettingDlg
  {
    #region クラスメンバ変数定義
    #endregion

    #region プロパティ定義

    //!  ダイアログのコンテンツ
    private new ServoUnitDefDlgContent DlgContent
    {
      get
      {
        // Narrows the base content to the servo type; content of any other type raises the NG
        // error.
        if (( base.DlgContent as ServoUnitDefDlgContent ) == null)
        {
          CMAException.ThrowMAException( MAWErrorCode.NG );
        }
        return ( base.DlgContent as ServoUnitDefDlgContent );
      }
    }

    public bool IsUseServoIO
    {
      get { return this.DlgContent.IsUseServoIO; }
      set { this.DlgContent.IsUseServoIO = value; }
    }
    #endregion

    #region コンストラクタ・デストラクタ

    public ServoUnitDefDlg()
      : base( new ServoUnitDefDlgContent() )
    {
      this.DlgConfig = CData.GetInstance().Setting.WindowConfig.ServoUnitDefDlgConfig;
    }
    #endregion

    #region メソッド定義
    #endregion
  }
}
