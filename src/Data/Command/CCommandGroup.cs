/*
 * Runs a list of child commands as one undoable unit. Execute runs the base step and then each
 * child in list order; UnExecute runs the base step and then each child in reverse order. If a
 * child throws, the children already processed are reversed in the opposite direction, and the
 * original exception is then rethrown through CMAException.
 */
using System;
using System.Collections.Generic;
using MAWorks.Function.Common;

namespace MAWorks.Data.Command
{
    /// <summary>
    /// コマンドオブジェクトをリストとして扱うクラス
    /// </summary>
    class CCommandGroup : CCommand
    {
        /// <summary>
        /// コマンドリストプロパティ
        /// </summary>
        public List<ICommand> CommandList { get; private set; }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="in_ViewType">ビュータイプ</param>
        /// <param name="in_DataType">編集データ種別</param>
        /// <param name="in_EditType">編集種別</param>
        public CCommandGroup(ViewTypes in_ViewType, EditDataTypes in_DataType, EditTypes in_EditType) :
            base(in_ViewType, in_DataType, in_EditType)
        {
            // Callers fill this list after construction; while it is empty, Execute and UnExecute
            // run only the base step.
            CommandList = new List<ICommand>();
            CommandList.Clear();
        }

        /// <summary>
        /// コマンドを実行します。
        /// </summary>
        public override void Execute()
        {
            int nIdx = 0;
            ICommand Command = null;

            try
            {
                // 基底クラスのExecute
                base.Execute();

                // nIdx is declared outside the loop so the catch block knows how far execution
                // got. For example, with three children where child 1 throws, nIdx is 1 and the
                // rollback undoes only child 0. If base.Execute throws, nIdx is 0 and nothing is
                // undone.
                for (nIdx = 0; nIdx < CommandList.Count; nIdx++)
                {
                    Command = CommandList[nIdx];
                    Command.Execute();
                }
            }
            catch (Exception Ex)
            {
                //Undoを実行。
                for (nIdx--; 0 <= nIdx; nIdx--)
                {
                    Command = CommandList[nIdx];
                    Command.UnExecute();
                }

                // The exception is rethrown only after the rollback, so callers see the original
                // failure.
                CMAException.ThrowException(Ex);
            }
        }

        /// <summary>
        /// Undoします。
        /// </summary>
        public override void UnExecute()
        {
            int nIdx = 0;
            ICommand Command = null;

            try
            {
                // 基底クラスのUnExecute
                base.UnExecute();

                // With three children where child 1 throws during undo, the catch moves nIdx to 2
                // and re-executes only child 2, which had already been undone.
                for (nIdx = CommandList.Count - 1; 0 <= nIdx; nIdx--)
                {
                    Command = CommandList[nIdx];
                    Command.UnExecute();
                }
            }
            catch (Exception Ex)
            {
                //Executeを実行。
                for (nIdx++; nIdx < CommandList.Count ; nIdx++)
                {
                    Command = CommandList[nIdx];
                    Command.Execute();
                }

                CMAException.ThrowException(Ex);
            }
        }
    }
}
