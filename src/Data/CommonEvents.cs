using System;
using MAWorks.Function.Define;

namespace MAWorks.Data
{
    /// <summary>
    /// プロジェクトデータ変更イベントデリゲート
    /// </summary>
    public delegate void ProjectDataChangedEventHandler(Object in_sender, CProjectData in_PrjData);
}
