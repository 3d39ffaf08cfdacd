/*
 * Checks text against a keyword list and reports the action of the first keyword found, for
 * example blocking. The input can first be stripped of whitespace and punctuation by a compiled
 * regular expression, so spaced-out or punctuated variants of a keyword still match. Matching is a
 * plain substring test made case-insensitive by upper-casing both sides, in the order the keyword
 * list enumerates. Keywords added from raw text get consecutive IDs that continue across calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Dalrarel.Tools.EPolice
{
    /// <summary>
    /// 一种内容审计工具
    /// </summary>
    internal class EPolice
    {
        //缺省的预处理正则表达式
        private const string DEFAULT_FILTER_PATTERN =
            @"[\s~`!@#$%\^&\*\(\)_\+\-=\{{\}}\[\]\\|;':""<>\?,\./]";

        //预先将文档进行预处理的正则表达式
        private Regex preFilter;
        //关键词列表
        private KeywordList keywords;
        //预处理正则表达式的内容
        private string fileterRegxPattern;
        //AddKeywords已分配的最大关键词ID
        private int lastKeywordId;
        /// <summary>
        /// Setting the property builds preFilter, so the default pattern is compiled before any
        /// Audit call.
        /// </summary>
        internal EPolice()
        {
            FilterRegularExpressionPattern = DEFAULT_FILTER_PATTERN;
            keywords = new KeywordList();
        }
        /// <summary>
        /// 更新关键词列表
        /// </summary>
        internal bool UpdateKeywords(List<Keyword> keywords)
        {
            return this.keywords.UpdateKeywords(keywords);
        }
        /// <summary>
        /// 清空关键词列表
        /// </summary>
        internal void ClearKeywords()
        {
            keywords.Clear();
        }
        /// <summary>
        /// 添加关键词
        /// </summary>
        internal bool AddKeyword(Keyword keyword)
        {
            return keywords.AddKeywords(keyword);
        }
        /// <summary>
        /// 添加以换行(\n)分隔的关键词，默认为Block
        /// </summary>
        internal int AddKeywords(string rawKeywords)
        {
            // Splits on \n only; Trim then also removes a trailing \r, so text with CRLF line
            // endings works too.
            string[] ks = rawKeywords.Split("\n".ToCharArray());
            // IDs continue from the previous call, and ClearKeywords does not reset them: with
            // lastKeywordId at 5, "a\n\nb" gives IDs 6 and 7 and returns 7.
            int keywordId = lastKeywordId;
            foreach (string k in ks)
            {
                string kk = k.Trim();
                if (kk.Length > 0)
                {
                    AddKeyword(new Keyword(++keywordId, kk, AuditAction.Block));
                }
            }
            // Prepare runs once after the whole batch, not once per keyword.
            Prepare();
            return lastKeywordId = keywordId;
        }
        internal void Prepare()
        {
            keywords.Prepare();
        }
        /// <summary>
        /// 审计多段文本, 
        /// </summary>
        /// <param name="filteNoneWords">是否移除特殊字符</param>
        internal AuditResult Audit(string[] texts, bool filteNoneWords)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string txt in texts)
            {
                // Each text is filtered on its own and then joined with line breaks, so a keyword
                // added through AddKeywords, which never contains \n, cannot match across two
                // texts.
                string auditText = filteNoneWords ? preFilter.Replace(txt, string.Empty) : txt;
                if (!string.IsNullOrEmpty(auditText))
                {
                    sb.AppendLine(auditText);
                }
            }
            // The joined text goes to the single-string Audit without being filtered again.
            return Audit(sb.ToString());
        }

        /// <summary>
        /// 审计一段文本
        /// </summary>
        internal AuditResult Audit(string text, bool filteNoneWords)
        {
            // A null text skips filtering and is treated as passing below.
            if (filteNoneWords && (text != null))
            {
                text = preFilter.Replace(text, string.Empty);
            }
            return Audit(text);
        }
        /// <summary>
        /// 审计一段文本是否通过 
        /// </summary>
        internal AuditResult Audit(string text)
        {
            // Null or empty text passes with the defaults of AuditResult(Pass).
            AuditResult ret = new AuditResult(AuditAction.Pass);
            if (string.IsNullOrEmpty(text))
            {
                return ret;
            }
            // Only the text is upper-cased here; each keyword supplies its own WordUpper.
            text = text.ToUpper();
            foreach (Keyword keyword in keywords)
            {
                // The first match in list order decides the result, even when a later keyword
                // carries a different action.
                if (text.Contains(keyword.WordUpper))
                {
                    ret.Action = keyword.Action;
                    ret.KeywordID = keyword.ID;
                    ret.Keyword = keyword.Word;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// 设置和获取审计前查找违规词时使用的正则表达式
        /// </summary>
        internal string FilterRegularExpressionPattern
        {
            get
            {
                return fileterRegxPattern;
            }
            set
            {
                fileterRegxPattern = value;
                // The regex is rebuilt on every set; RegexOptions.Compiled makes this construction
                // slower but speeds up each Replace call.
                this.preFilter = new Regex(fileterRegxPattern, RegexOptions.Compiled);
            }
        }
    }
}
