using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QXAutotrader
{
    // FOR h10 (issue 10, "QXAutotrader tasks"): the task pipeline. These bodies are empty only so that
    // MainForm builds; h10 writes them (and OrderGeneratorEOD).
    public partial class MainForm : Form
    {
        private void RunQXandGenerateOrders(CancellationToken cancellationToken, string configName = null)
        {
        }

        private void LoadOrdersFromQX(CancellationToken cancellationToken, bool schedulerRun)
        {
        }

        private void RunOrders()
        {
        }

        private async Task ProcessRunAllButton(Guid configId, bool isFromScheduler)
        {
        }

        private void btnRunAllTasksNow_Click(object sender, EventArgs e, bool isFromScheduler, bool isInnerCall)
        {
        }

        private void btnSendLastOrdersToTWS_Click(object sender, EventArgs e, bool schedulerRun)
        {
        }

        private void closeAllOpenIBPositionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void closeAllOpenIBOrdersToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
    }
}
