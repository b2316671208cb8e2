using System;
using System.Windows.Controls;
using MAWorks.Function.Define;
using MAWorks.Function.Common;

namespace MAWorks.Presentation
{
    /// <summary>
    /// 汎用プロパティダイアログコンテンツインターフェース
    /// </summary>
    public interface IPropertySettingDlgContent
    {
        /// <summary>
        /// プロパティ画面タイトル取得
        /// </summary>
        String PropertyTitle { get; }

        /// <summary>
        /// 表示パネル取得
        /// </summary>
        Panel PropertyPanel { get; }

        /// <summary>
        /// ヘルプタイプ取得
        /// </summary>
        HelpViewerType HelpType { get; }

        /// <summary>
        /// 入力値チェック
        /// </summary>
        bool CheckValue();

        /// <summary>
        /// プロパティデータを設定する
        /// </summary>
        /// <param name="in_PropertyData">セットするプロパティ</param>
        void SetPropertyData(object in_PropertyData);

        /// <summary>
        /// プロパティデータを取得する
        /// </summary>
        /// <param name="io_PropertyData">取得するプロパティ</param>
        void GetPropertyData(ref object io_PropertyData);

        /// <summary>
        /// OKボタン押下時、画面を終了してよいかを返す
        /// ※チェック関数CheckValue()がtrueを返した後に呼ばれる
        /// </summary>
        bool IsCanOKClose();
    }
}
