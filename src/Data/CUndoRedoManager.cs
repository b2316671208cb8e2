/*
 * Keeps one shared undo/redo history of command objects. Regist can run a command, pushes it onto
 * the undo stack and empties the redo stack; Undo and Redo move the top command between the two
 * stacks, calling UnExecute or Execute on the way. Each of these paths ends in SetIsCanUndoRedo,
 * which raises IsCanUndoRedoChanged only when one of the two flags changes. Clear wipes both
 * stacks, and it also runs when CData raises PreProjectDataChange. Exceptions in every method are
 * handed to CMAException.ThrowException.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using MAWorks.Function;
using MAWorks.Function.Common;

namespace MAWorks.Data
{
    /// <summary>
    /// The constructor is private and the static field builds the single instance, so callers reach
    /// it through GetInstance.
    /// </summary>
    public class CUndoRedoManager : DependencyObject
    {
        #region "プロパティ"

        /// <summary>
        /// Undo可能かどうか
        /// </summary> 
        public Boolean IsCanUndo { get; private set; }
        /// <summary>
        /// Redo可能かどうか
        /// </summary> 
        public Boolean IsCanRedo { get; private set; }

        /// <summary>
        /// Undoスタック
        /// </summary> 
        private Stack<ICommand> UndoStack;
        /// <summary>
        /// Redoスタック
        /// </summary> 
        private Stack<ICommand> RedoStack;

        #endregion

        #region "変数"

        #endregion

        #region "コンストラクタ"

        /// <summary>
        /// シングルトンのため、インスタンスの初期化を行なう
        /// </summary>
        private CUndoRedoManager()
        {
            // Both stacks must exist before Clear runs, because Clear calls Clear on each of them.
            UndoStack = new Stack<ICommand>();
            RedoStack = new Stack<ICommand>();
            // Both flags start false, so this call returns early and raises no event.
            Clear();

            // プロジェクトデータの変更イベントを登録する
            CData.GetInstance().PreProjectDataChange += CUndoRedoManager_PreProjectDataChange;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~CUndoRedoManager()
        {
            try
            {
                Clear();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        #endregion

        #region "イベント"

        /// <summary>
        /// Undo、Redo可否が変更されたときのイベントハンドラの定義
        /// </summary>
        /// <param name="in_bIsCanUndo">Undo可能性状態</param>
        /// <param name="in_bIsCanRedo">Rndo可能性状態</param>
        public delegate void IsCanUndoRedoChangedEventHandler(Boolean in_bIsCanUndo, Boolean in_bIsCanRedo);

        /// <summary>
        /// Undo、Redo可否が変更されたときのイベント
        /// </summary>
        public event IsCanUndoRedoChangedEventHandler IsCanUndoRedoChanged;

        #endregion

        #region "インターフェース"

        // インスタンス
        private static CUndoRedoManager _instance = new CUndoRedoManager();

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        /// <returns>インスタンス</returns>
        public static CUndoRedoManager GetInstance()
        {
            try
            {
                // The static initializer has already set _instance, so this branch runs only if
                // that field is null when the call is made.
                if (_instance == null)
                {
                    // ここで、通常newしない
                    _instance = new CUndoRedoManager();
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
            return _instance;
        }

        /// <summary>
        /// UndoRedoログのクリア
        /// </summary> 
        public void Clear()
        {
            try
            {
                UndoStack.Clear();
                RedoStack.Clear();

                SetIsCanUndoRedo(false, false);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// コマンドオブジェクトの登録
        /// </summary>
        /// <param name="in_Command">登録するコマンド</param>
        /// <param name="in_bExecute">実行を行なうかどうか（ただし、登録時のフラグ状態がtrueでメソッド実行時にexecuteメソッドは必ず実行される）</param>
        public void Regist(ICommand in_Command, Boolean in_bExecute = true)
        {
            try
            {
                if (in_Command == null)
                {
                    // A null command is rejected before anything is executed or pushed.
                    CMAException.ThrowMAException(MAWErrorCode.PARAM_ERR);
                }

                // コマンドのexecuteを必要に応じて実行する
                if (in_bExecute == true)
                {
                    // Execute runs before the push, so if it throws, the command is never recorded
                    // and both stacks stay as they were.
                    in_Command.Execute();
                }

                // コマンドの登録
                UndoStack.Push(in_Command);
                // A new command starts a fresh line of history, so commands that were undone
                // earlier can no longer be redone.
                RedoStack.Clear();

                // For example, after an Undo that left the flags at (false, true), registering
                // sets them to (true, false) and raises the event.
                SetIsCanUndoRedo(true, false);
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// Undo
        /// </summary> 
        public void Undo()
        {
            ICommand cmd = null;

            try
            {
                if (UndoStack.Count > 0)
                {
                    cmd = UndoStack.Pop();
                    // If UnExecute throws, cmd is still set, and the catch block pushes it back
                    // onto the undo stack, which restores the earlier state.
                    cmd.UnExecute();
                    RedoStack.Push(cmd);
                    // The command now sits on the redo stack. Clearing the local keeps a later
                    // failure in SetIsCanUndoRedo from also pushing it onto the undo stack.
                    cmd = null; // 例外時にRedoスタックに後に再格納されるの防ぐ

                    // With one command on the undo stack, the count drops to 0 after the pop, so
                    // the flags become (false, true).
                    SetIsCanUndoRedo(IsCanUndo && UndoStack.Count > 0, true);
                }
            }
            catch (Exception e)
            {
                if (cmd != null)
                {
                    UndoStack.Push(cmd);
                }
                cmd = null;
                CMAException.ThrowException(e);
            }

        }

        /// <summary>
        /// Redo
        /// </summary> 
        public void Redo()
        {
            ICommand cmd = null;

            try
            {
                if (RedoStack.Count > 0)
                {
                    cmd = RedoStack.Pop();
                    // If Execute throws, the catch block returns the command to the redo stack,
                    // and the undo stack is left unchanged.
                    cmd.Execute();
                    UndoStack.Push(cmd);
                    cmd = null; // 例外時にUndoスタックに後に再格納されるの防ぐ

                    // With two commands waiting for redo, one remains after this step, so the
                    // flags stay (true, true) and no event is raised.
                    SetIsCanUndoRedo(true, IsCanRedo && RedoStack.Count > 0);
                }
            }
            catch (Exception e)
            {
                if (cmd != null)
                {
                    RedoStack.Push(cmd);
                }
                cmd = null;
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// Undo、Redoの可否状態を更新する
        /// </summary>
        /// <param name="in_bIsCanUndo">Undo可能性状態</param>
        /// <param name="in_bIsCanRedo">Rndo可能性状態</param>
        private void SetIsCanUndoRedo(Boolean in_bIsCanUndo, Boolean in_bIsCanRedo)
        {
            try
            {
                // Returning early when nothing differs means listeners never get a repeat event
                // for the same state.
                if (in_bIsCanUndo == IsCanUndo && in_bIsCanRedo == IsCanRedo)
                {
                    return;
                }

                IsCanUndo = in_bIsCanUndo;
                IsCanRedo = in_bIsCanRedo;

                // イベントの発行
                if (IsCanUndoRedoChanged != null)
                {
                    // Handlers receive the flag values that were just stored.
                    IsCanUndoRedoChanged(IsCanUndo, IsCanRedo);
                }
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        /// <summary>
        /// プロジェクトデータが変更される前にUndoRedoログをクリアする
        /// </summary>
        void CUndoRedoManager_PreProjectDataChange(Object in_sender, CProjectData in_PrjData)
        {
            try
            {
                // Any recorded command is dropped at this point, before project data changes.
                Clear();
            }
            catch (Exception e)
            {
                CMAException.ThrowException(e);
            }
        }

        #endregion
    }
}
