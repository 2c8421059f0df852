using System.Windows.Forms;

namespace CyneVex.Wizard
{
    partial class WizardForm
    {
        private Panel headerPanel;
        private Label titleLabel;
        private Label descriptionLabel;
        private Label progressLabel;
        private Panel contentPanel;
        private Panel footerPanel;
        private Button backButton;
        private Button nextButton;
        private Button cancelButton;
        private Panel warningPanel;
        private Label warningLabel;
        private System.ComponentModel.IContainer components = null;
    }
}
