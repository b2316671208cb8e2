using System;
using System.Runtime.Serialization;

namespace MAWorks.Function.Common
{
    /// <summary>
    /// MA用例外ｸﾗｽ
    /// </summary>
    class CMAException : Exception
    {
        /// <summary>
        /// ｴﾗｰｺｰﾄﾞ
        /// </summary>
        public MAWErrorCode ErrorCode { get; private set; }

        #region 未使用
        /// <summary>
        /// ｺﾝｽﾄﾗｸﾀ
        /// </summary>
        private CMAException()
            : base()
        {
        }

        /// <summary>
        /// ｺﾝｽﾄﾗｸﾀ
        /// </summary>
        /// <param name="message"></param>
        private CMAException(string message)
            : base()
        {
        }

        /// <summary>
        /// ｺﾝｽﾄﾗｸﾀ
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private CMAException(SerializationInfo info, StreamingContext context)
            : base()
        {
        }

        /// <summary>
        /// ｺﾝｽﾄﾗｸﾀ
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        private CMAException(string message, Exception innerException)
            : base()
        {
        }
        #endregion

        /// <summary>
        /// ｺﾝｽﾄﾗｸﾀ
        /// </summary>
        private CMAException(MAWErrorCode in_ErrorCode)
            : this("", in_ErrorCode)
        {
        }

        /// <summary>
        /// ｺﾝｽﾄﾗｸﾀ
        /// </summary>
        /// <param name="in_strDescription">ｴﾗｰ内容</param>
        /// <param name="in_ErrorCode">ｴﾗｰｺｰﾄﾞ</param>
        private CMAException(string in_strDescription, MAWErrorCode in_ErrorCode)
            : base(in_strDescription)
        {
            // Both code-taking constructors end here, and the private setter keeps ErrorCode fixed
            // once the exception is built.
            ErrorCode = in_ErrorCode;
        }

        /// <summary>
        /// 例外を発行する
        /// </summary>
        /// <param name="in_ex">例外ｵﾌﾞｼﾞｪｸﾄ</param>
        public static void ThrowException(Exception in_ex)
        {
            // A null argument is ignored and the call returns normally, so callers may pass an
            // optional exception without checking it first.
            if (in_ex != null)
            {
                // Rethrowing with "throw in_ex" starts the stack trace at this line if in_ex was
                // already thrown elsewhere.
                throw in_ex;
            }
        }

        /// <summary>
        /// MA用例外を発行する
        /// </summary>
        public static void ThrowMAException(string in_strDescription, MAWErrorCode in_ErrorCode)
        {
            // All constructors are private, so these helpers are the only way to raise a
            // CMAException. They never return, but their void signature means the compiler still
            // expects a return or throw after the call.
            throw new CMAException(in_strDescription, in_ErrorCode);
        }

        /// <summary>
        /// MA用例外を発行する
        /// </summary>
        /// <param name="in_ErrorCode"></param>
        public static void ThrowMAException(MAWErrorCode in_ErrorCode)
        {
            // The description is left empty, so ErrorCode is the only detail this exception
            // carries.
            throw new CMAException(in_ErrorCode);
        }
    }
}
