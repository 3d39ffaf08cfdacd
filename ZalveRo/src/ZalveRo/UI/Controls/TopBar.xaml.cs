/*
 * Formats the score as B+n when positive, W+n with the sign dropped when negative, and 0 for zero;
 * -7.5 shows W+7.5. Clear empties the text.
 */
using System.Windows.Controls;
using ZalveRo.Core;

namespace ZalveRo.UI.Controls
{
    /// <summary>
    /// 顶栏：显示对局最新的分数，正数黑胜，负数白胜。
    /// </summary>
    public partial class TopBar : UserControl
    {
        public TopBar()
        {
            this.InitializeComponent();
        }

        internal void NewScore(Playout playout, float score)
        {
            if (score > 0)
                scoreText.Text = "B+" + score;
            else if (score < 0)
                scoreText.Text = "W+" + (-score);
            else
                scoreText.Text = "0";
        }

        internal void Clear()
        {
            scoreText.Text = string.Empty;
        }
    }
}
