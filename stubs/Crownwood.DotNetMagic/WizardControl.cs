// Stand-in for the commercial Crownwood DotNetMagic control library, which no package registry
// serves: a small working wizard control with only the members that the plug-in and its host use.
namespace Crownwood.DotNetMagic.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Whether a wizard button is shown or enabled.
    /// </summary>
    public enum Status
    {
        Default,
        Yes,
        No
    }

    /// <summary>
    /// One page of a wizard.
    /// </summary>
    public class WizardPage : Panel
    {
        #region Public properties
        public bool FullPage { get; set; }
        public bool Selected { get; set; }
        public Color InactiveBackColor { get; set; }
        public Color InactiveTextBackColor { get; set; }
        public Color InactiveTextColor { get; set; }
        public Color SelectBackColor { get; set; }
        public Color SelectTextBackColor { get; set; }
        public Color SelectTextColor { get; set; }
        #endregion

        /// <summary>
        /// Raises the Enter event, as the wizard does when it brings the page up.
        /// </summary>
        internal void RaiseEnter()
        {
            OnEnter(EventArgs.Empty);
        }
    }

    /// <summary>
    /// A wizard: a header with title and picture, the selected page, and Back, Next and Finish buttons.
    /// </summary>
    public class WizardControl : UserControl
    {
        #region Private members
        private Label titleLabel;
        private PictureBox pictureBox;
        private Panel pagePanel;
        private Button backButton;
        private Button nextButton;
        private Button finishButton;
        private int selectedIndex;
        #endregion

        #region Events
        public event CancelEventHandler NextClick;
        public event CancelEventHandler BackClick;
        public event EventHandler FinishClick;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public WizardControl()
        {
            WizardPages = new List<WizardPage>();
            pagePanel = new Panel();
            pagePanel.Dock = DockStyle.Fill;
            titleLabel = new Label();
            titleLabel.Dock = DockStyle.Fill;
            titleLabel.Font = new Font(Font, FontStyle.Bold);
            titleLabel.TextAlign = ContentAlignment.MiddleLeft;
            pictureBox = new PictureBox();
            pictureBox.Dock = DockStyle.Right;
            pictureBox.Width = 80;
            pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox.Image = new Bitmap(64, 48);
            HeaderPanel = new Panel();
            HeaderPanel.Dock = DockStyle.Top;
            HeaderPanel.Height = 64;
            HeaderPanel.Controls.Add(titleLabel);
            HeaderPanel.Controls.Add(pictureBox);
            backButton = AddButton("BackButton", "< Back", Back_Click);
            nextButton = AddButton("NextButton", "Next >", Next_Click);
            finishButton = AddButton("FinishButton", "Finish", Finish_Click);
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Fill;
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.Controls.AddRange(new Control[] { finishButton, nextButton, backButton });
            TrailerPanel = new Panel();
            TrailerPanel.Dock = DockStyle.Bottom;
            TrailerPanel.Height = 40;
            TrailerPanel.Controls.Add(buttonPanel);
            Controls.AddRange(new Control[] { pagePanel, HeaderPanel, TrailerPanel });
        }

        #region Public properties
        public Panel HeaderPanel { get; private set; }
        public Panel TrailerPanel { get; private set; }
        public List<WizardPage> WizardPages { get; private set; }

        public string Title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }

        public Image Picture
        {
            get { return pictureBox.Image; }
            set { pictureBox.Image = value; }
        }

        public Status ShowBackButton { set { backButton.Visible = value != Status.No; } }
        public Status ShowNextButton { set { nextButton.Visible = value != Status.No; } }
        public Status ShowFinishButton { set { finishButton.Visible = value != Status.No; } }
        public Status EnableBackButton { set { backButton.Enabled = value != Status.No; } }
        public Status EnableNextButton { set { nextButton.Enabled = value != Status.No; } }

        /// <summary>
        /// The index of the page shown; a page brought up while the wizard is on screen gets its Enter event.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value < 0 || value >= WizardPages.Count)
                    return;
                selectedIndex = value;
                pagePanel.Controls.Clear();
                WizardPages[value].Dock = DockStyle.Fill;
                pagePanel.Controls.Add(WizardPages[value]);
                if (Visible)
                    EnterSelectedPage();
            }
        }
        #endregion

        #region Internal and private methods
        /// <summary>
        /// Raises the Enter event of the selected page.
        /// </summary>
        internal void EnterSelectedPage()
        {
            if (selectedIndex < WizardPages.Count)
                WizardPages[selectedIndex].RaiseEnter();
        }

        private Button AddButton(string name, string text, EventHandler click)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.Click += click;
            return button;
        }

        private void Next_Click(object sender, EventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs();
            if (NextClick != null)
                NextClick(this, args);
            if (!args.Cancel)
                SelectedIndex = selectedIndex + 1;
        }

        private void Back_Click(object sender, EventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs();
            if (BackClick != null)
                BackClick(this, args);
            if (!args.Cancel)
                SelectedIndex = selectedIndex - 1;
        }

        private void Finish_Click(object sender, EventArgs e)
        {
            if (FinishClick != null)
                FinishClick(this, EventArgs.Empty);
            Form form = FindForm();
            form.DialogResult = DialogResult.OK;
            form.Close();
        }
        #endregion
    }
}
