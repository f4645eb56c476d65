// Stand-in for the commercial Crownwood DotNetMagic control library: the wizard form.
namespace Crownwood.DotNetMagic.Forms
{
    using System;
    using System.Windows.Forms;
    using Crownwood.DotNetMagic.Controls;

    /// <summary>
    /// A form filled by a wizard control.
    /// </summary>
    public class WizardDialog : Form
    {
        protected WizardControl wizardControl;

        /// <summary>
        /// Constructor.
        /// </summary>
        public WizardDialog()
        {
            wizardControl = new WizardControl();
            wizardControl.Dock = DockStyle.Fill;
            Controls.Add(wizardControl);
        }

        /// <summary>
        /// Brings up the selected page when the form is first shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            wizardControl.EnterSelectedPage();
        }
    }
}
