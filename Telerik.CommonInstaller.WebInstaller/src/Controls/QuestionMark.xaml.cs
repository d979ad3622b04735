/*
 * Code-behind for a question-mark user control; it only loads its markup.
 */
using System.Windows.Controls;

namespace Telerik.CommonInstaller.WebInstaller.Controls
{
    public partial class QuestionMark : UserControl
    {
        public QuestionMark()
        {
            this.InitializeComponent();
        }
    }
}
