/*
 * Reads every .cs file under the solution's src directory as plain text and checks the string
 * resource keys it uses against YeResource. Each key passed as a literal to YeResource.GetString
 * must resolve to a non-empty string. Each key used as a format string, either directly inside
 * string.Format or through a variable assigned from GetString, must have placeholders that exactly
 * fit the caller's argument count. Regular expressions find the calls. A small scanner then skips
 * comments and string or char literals while counting brackets, so parentheses, commas and braces
 * inside literals do not change argument counts or block ends.
 */
using System.Text.RegularExpressions;

using MAWorks.Resources;

using Xunit;

namespace MAWorks.Tests
{
    /// <summary>
    /// src/ のソースが読む文字列リソースキーが YeResource に揃っているかを確かめる
    /// </summary>
    public class ResourceKeysTests
    {
        #region ソースの読み取り
        /// <summary>
        /// GetString("KEY") 呼び出し
        /// </summary>
        private const string GET_STRING = @"(?:MAWorks\.Resources\.)?YeResource\s*\.\s*GetString\s*\(\s*""(?<key>[^""]*)""\s*\)";

        /// <summary>
        /// string.Format(GetString("KEY"), ...) の形 (書式文字列として直接渡す)
        /// </summary>
        private static readonly Regex _FormatDirect = new Regex(@"\b[Ss]tring\s*\.\s*Format\s*(?<open>\()\s*" + GET_STRING);

        /// <summary>
        /// var x = GetString("KEY"); ... String.Format(x, ...) の形 (変数に受けてから渡す)
        /// </summary>
        private static readonly Regex _AssignToVariable = new Regex(@"\b(?<var>\w+)\s*=\s*" + GET_STRING + @"\s*;");

        /// <summary>
        /// src/ 配下の全 .cs ファイルの内容 (ファイル名, 内容)
        /// </summary>
        private static List<(string Name, string Text)> ReadSources()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            // This walks up from the test output directory until it finds the folder that holds
            // the solution file, and gives null if it reaches the root.
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "MAWorks.sln")))
            {
                dir = dir.Parent;
            }
            Assert.True(dir != null, "MAWorks.sln が見つかりません");

            string src = Path.Combine(dir.FullName, "src");
            // Paths are made relative to src so failure messages stay short.
            return Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
                .Select(f => (Path.GetRelativePath(src, f), File.ReadAllText(f)))
                .ToList();
        }
        #endregion

        #region テスト
        /// <summary>
        /// コードが読む全キーがリソースにあり、空でないこと
        /// </summary>
        [Fact]
        public void EveryKeyUsedInSourceResolves()
        {
            List<(string Name, string Text)> sources = ReadSources();
            // Only calls whose argument is a single string literal match. Keys passed as variables
            // or built at run time are not collected. Distinct checks each key once even if many
            // files use it.
            List<string> keys = sources
                .SelectMany(s => Regex.Matches(s.Text, GET_STRING).Select(m => m.Groups["key"].Value))
                .Distinct().ToList();

            // The lower bound makes the test fail if the pattern stops matching the source,
            // instead of passing with nothing checked.
            Assert.True(keys.Count > 200, $"キーの抽出数が少なすぎます: {keys.Count}");
            List<string> missing = keys.Where(k => string.IsNullOrEmpty(YeResource.GetString(k))).ToList();
            Assert.True(missing.Count == 0, "リソースに無いキー: " + string.Join(", ", missing));

            // CONFIG is a property rather than a GetString key, so the test checks separately that
            // the source uses it and that it has a value.
            Assert.Contains(sources, s => Regex.IsMatch(s.Text, @"YeResource\s*\.\s*CONFIG\b"));
            Assert.False(string.IsNullOrEmpty(YeResource.CONFIG));
        }

        /// <summary>
        /// 書式文字列として使うキーが、呼び出し側の引数の数とちょうど合う {0}..{n-1} を持つこと
        /// </summary>
        [Fact]
        public void FormatStringsTakeTheArgumentsTheirCallersPass()
        {
            List<string> failures = new List<string>();
            int nChecked = 0;

            foreach ((string name, string text) in ReadSources())
            {
                // (キー, Format 呼び出しの開き括弧の位置)
                List<(string Key, int Open)> calls = new List<(string, int)>();

                // Each match records the key and the position of the Format call's opening
                // parenthesis, which CountArguments starts from.
                foreach (Match m in _FormatDirect.Matches(text))
                {
                    calls.Add((m.Groups["key"].Value, m.Groups["open"].Index));
                }

                // This matches statements of the form identifier = GetString("KEY"); ending right
                // after the call. A key reaches Format through the variable only when these later
                // steps find such a use.
                foreach (Match m in _AssignToVariable.Matches(text))
                {
                    // 代入したブロックの中で、次に代入し直す文までの Format(変数, ...) を拾う
                    int end = FindBlockEnd(text, m.Index + m.Length);
                    // Text is cut at the end of the block holding the assignment, so both the
                    // reassignment search and the use search stay within that block.
                    string rest = text.Substring(0, end);
                    // The lookahead (?!=) keeps comparisons such as x == y from counting as a
                    // reassignment. The search starts just after the original assignment.
                    Match reassign = new Regex($@"\b{m.Groups["var"].Value}\s*=(?!=)").Match(rest, m.Index + m.Length);
                    if (reassign.Success && rest.IndexOf(';', reassign.Index) >= 0)
                    {
                        // The range now ends at the semicolon of the reassigning statement, so a
                        // Format call inside that statement still counts.
                        end = rest.IndexOf(';', reassign.Index);
                    }
                    Regex useAsFormat = new Regex($@"\b[Ss]tring\s*\.\s*Format\s*(?<open>\()\s*{m.Groups["var"].Value}\s*,");
                    // The substring keeps the original offsets, so use.Groups["open"].Index is a
                    // position in the whole file.
                    foreach (Match use in useAsFormat.Matches(text.Substring(0, end), m.Index + m.Length))
                    {
                        calls.Add((m.Groups["key"].Value, use.Groups["open"].Index));
                    }
                }

                foreach ((string key, int open) in calls)
                {
                    nChecked++;
                    // CountArguments includes the format string itself. For example, in
                    // Format(GetString("K"), a, f(b, c)) only the two commas at depth 1 count,
                    // which gives 3 arguments and nArgs 2.
                    int nArgs = CountArguments(text, open) - 1;
                    // The marker strings let the test see which arguments appear in the result. A
                    // key with only {0} given two arguments fails the Contains check, and a key
                    // using {2} with two arguments throws FormatException.
                    string[] args = Enumerable.Range(0, nArgs).Select(i => $"<arg{i}>").ToArray();
                    // The line number is the count of newlines before the parenthesis plus one.
                    int line = text.Take(open).Count(c => c == '\n') + 1;
                    try
                    {
                        string result = string.Format(YeResource.GetString(key), args);
                        if (args.Any(a => !result.Contains(a)))
                        {
                            failures.Add($"{name}:{line} {key}: {nArgs} 個の引数をすべては使っていません");
                        }
                    }
                    catch (FormatException)
                    {
                        failures.Add($"{name}:{line} {key}: {nArgs} 個の引数では書式化できません");
                    }
                }
            }

            Assert.True(nChecked > 100, $"Format 呼び出しの抽出数が少なすぎます: {nChecked}");
            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
        }
        #endregion

        #region 簡易パーサ
        /// <summary>
        /// 開き括弧から対応する閉じ括弧までの、最上位の引数の数を数える
        /// </summary>
        private static int CountArguments(string in_text, int in_open)
        {
            int depth = 0;
            int args = 1;
            // The loop starts on the opening parenthesis, so depth becomes 1 at once. Every step
            // skips literals and comments before looking at the next character.
            for (int i = SkipLiteralOrComment(in_text, in_open); i < in_text.Length; i = SkipLiteralOrComment(in_text, i + 1))
            {
                char c = in_text[i];
                if (c == '(' || c == '[' || c == '{')
                {
                    depth++;
                }
                else if ((c == ')' || c == ']' || c == '}') && --depth == 0)
                {
                    return args;
                }
                else if (c == ',' && depth == 1)
                {
                    args++;
                }
            }
            // If the file ends with no matching closer, the test stops with an exception rather
            // than reporting a wrong count.
            throw new InvalidOperationException("閉じ括弧がありません");
        }

        /// <summary>
        /// 指定位置を含むブロックの閉じ波括弧の位置を返す
        /// </summary>
        private static int FindBlockEnd(string in_text, int in_start)
        {
            int depth = 0;
            // depth counts blocks opened after in_start, so the first '}' seen at depth 0 closes
            // the block that contains in_start.
            for (int i = SkipLiteralOrComment(in_text, in_start); i < in_text.Length; i = SkipLiteralOrComment(in_text, i + 1))
            {
                if (in_text[i] == '{')
                {
                    depth++;
                }
                else if (in_text[i] == '}' && depth-- == 0)
                {
                    return i;
                }
            }
            // When no closing brace is found, the end of the text is used, so the caller scans to
            // the end of the file.
            return in_text.Length;
        }

        /// <summary>
        /// 指定位置から始まる文字列・文字リテラルとコメントを読み飛ばし、それ以外の最初の文字の位置を返す
        /// (逐語的文字列 @"..." は \ をエスケープとして扱わない。"" を含むものは src/ に無い)
        /// </summary>
        private static int SkipLiteralOrComment(string in_text, int in_pos)
        {
            int i = in_pos;
            // The loop keeps skipping as long as literals and comments follow one another, and
            // stops at the first character that belongs to code.
            while (i < in_text.Length)
            {
                char c = in_text[i];
                if (c == '/' && i + 1 < in_text.Length && in_text[i + 1] == '/')
                {
                    int eol = in_text.IndexOf('\n', i);
                    // A line comment runs up to and including the newline; with no newline it runs
                    // to the end of the text.
                    i = eol < 0 ? in_text.Length : eol + 1;
                }
                else if (c == '/' && i + 1 < in_text.Length && in_text[i + 1] == '*')
                {
                    int end = in_text.IndexOf("*/", i + 2);
                    i = end < 0 ? in_text.Length : end + 2;
                }
                else if (c == '"' || c == '\'')
                {
                    // Only an @ directly before the quote marks a verbatim string. Interpolated
                    // strings are skipped as whole literals, so braces inside them are not
                    // counted.
                    bool verbatim = i > 0 && in_text[i - 1] == '@';
                    int j = i + 1;
                    while (j < in_text.Length && in_text[j] != c)
                    {
                        // In regular literals a backslash also skips the next character, so an
                        // escaped quote does not end the literal.
                        j += (!verbatim && in_text[j] == '\\') ? 2 : 1;
                    }
                    // The index moves past the closing quote. If the literal has no end it moves
                    // past the text, and the callers' i < Length checks stop the loops.
                    i = j + 1;
                }
                else
                {
                    break;
                }
            }
            return i;
        }
        #endregion
    }
}
