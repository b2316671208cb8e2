namespace MAWorks.Data
{
    public interface ICommand
    {
        /// <summary>
        /// Redo処理
        /// </summary>
        void Execute();

        /// <summary>
        /// Undo処理
        /// </summary>
        void UnExecute();
    }
}
