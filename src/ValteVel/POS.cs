/*
 * Provides a settings dialog for a card payment terminal, which loads and saves its connection
 * settings through the Configs.POS file. POS_Load binds each combo box to a small dictionary that
 * maps display text to a code. POS_Show then reads the saved file and restores the selections and
 * fields for the chosen machine. HideButtons decides which connection groups and service buttons
 * are visible, and both selection-change handlers call it. Saving goes through WriteCfgFile, which
 * writes key=value lines and then calls Services.POS.CreateEuronetIni; the service buttons call
 * Services.POS directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValteVel.Services;
using ValteVel.Configs;

namespace ValteVel
{
    /// <summary>
    /// The form keeps no state beyond its controls: the selected values of TypeMachine and Type
    /// decide which fields are shown, restored and saved.
    /// </summary>
    public class POS : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox Type;
        private System.Windows.Forms.Label IPAdressLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox Port;
        private System.Windows.Forms.Button OKbtn;
        private System.Windows.Forms.Button applyBtn;
        private System.Windows.Forms.Button cancelBtn;
        private System.Windows.Forms.TextBox IpAddress;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox TypeMachine;
        private System.Windows.Forms.Button StopService;
        private System.Windows.Forms.Button StartService;
        private System.Windows.Forms.Button UnInstService;
        private System.Windows.Forms.Button InstService;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox Timeout;
        private System.Windows.Forms.GroupBox groupIP;
        private System.Windows.Forms.GroupBox groupComm;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.ComboBox Com;
        private System.Windows.Forms.ComboBox Baud;
        private System.Windows.Forms.GroupBox groupSoftPos;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox TerminalID;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox SecretID;
        private System.Windows.Forms.TextBox ClientID;

        /// <summary>
        /// Only builds the controls. The Load event fills the combo lists in POS_Load, and the
        /// Shown event restores saved values in POS_Show, in that order.
        /// </summary>
        public POS()
        {
            InitializeComponent();
        }

        private void POS_Load(object sender, EventArgs e)
        {
            // Each list maps the text shown to the user to the code stored in the config file.
            // DisplayMember "Key" and ValueMember "Value" select those parts of each KeyValuePair,
            // so SelectedValue reads and writes the code, for example "2" for serial.
            var cardType = new Dictionary<string, string>
            {
                { "Δικτυακός",  "1" },
                { "Σειριακός",  "2" }
            };

            Type.DataSource = new BindingSource(cardType, null);
            Type.DisplayMember = "Key";
            Type.ValueMember = "Value";

            // In this list as built, index 3 is the entry with code "4" and index 4 the one with
            // code "5". HideButtons and WriteCfgFile test those indexes, while POS_Show tests the
            // code "5", so the order here must stay in step with those checks.
            var cardTypeMachine = new Dictionary<string, string>
            {
                { "Cardlink",           "1" },
                { "Epay",               "2" },
                { "Εθνική τράπεζα",     "3" },
                { "EDPS",               "4" },
                { "Viva",               "5" }
            };

            TypeMachine.DataSource = new BindingSource(cardTypeMachine, null);
            TypeMachine.DisplayMember = "Key";
            TypeMachine.ValueMember = "Value";

            // Clears the selection made when the data source was bound, so that with no saved file
            // no machine is preselected and SelectedIndex is -1.
            TypeMachine.SelectedItem = null;

            var comPort = new Dictionary<string, string>
            {
                { "Com1",  "1" },
                { "Com2",  "2" },
                { "Com3",  "3" },
                { "Com4",  "4" },
                { "Com5",  "5" },
                { "Com6",  "6" },
                { "Com7",  "7" },
                { "Com8",  "8" },
            };

            Com.DataSource = new BindingSource(comPort, null);
            Com.DisplayMember = "Key";
            Com.ValueMember = "Value";

            var baudRate = new Dictionary<string, string>
            {
                { "9600",   "1" },
                { "19200",  "2" },
                { "115200", "3" },
            };

            Baud.DataSource = new BindingSource(baudRate, null);
            Baud.DisplayMember = "Key";
            Baud.ValueMember = "Value";
        }

        /// <summary>
        /// Runs on Shown, after POS_Load has filled the lists. Setting TypeMachine and Type here
        /// fires their change handlers, which call HideButtons and enable Apply, so Apply is
        /// disabled again at the end. If the file is missing, nothing is selected and HideButtons
        /// shows only the network group.
        /// </summary>
        private void POS_Show(object sender, EventArgs e)
        {
            var cfg = new ValteVel.Configs.POS();

            if (File.Exists(cfg.FilePath))
            {
                // An empty saved value falls back to code "1" for both the machine and the
                // connection type.
                TypeMachine.SelectedValue = string.IsNullOrEmpty(cfg.TypeMachine) ? "1" : cfg.TypeMachine;
                Type.Enabled = (TypeMachine.SelectedIndex == 3);

                Type.SelectedValue = string.IsNullOrEmpty(cfg.Type) ? "1" : cfg.Type;

                // Only the fields of the branch matching the saved machine and type are restored;
                // the other groups keep their empty or default values.
                if ((string)TypeMachine.SelectedValue == "5")
                {
                    ClientID.Text = cfg.ClientID;
                    // WriteCfgFile stores the secret encrypted, and it is shown decrypted here.
                    SecretID.Text = ValteVel.Services.POS.DecryptPassword(cfg.SecretID);
                    TerminalID.Text = cfg.TerminalID;
                }
                else if ((string)Type.SelectedValue == "1")
                {
                    IpAddress.Text = cfg.IpAddress;
                    Port.Text = cfg.Port;
                }
                else
                {
                    Com.SelectedValue = cfg.Com;
                    Baud.SelectedValue = cfg.Baud;

                    Timeout.Text = cfg.Timeout;
                }
            }

            applyBtn.Enabled = false;

            // When the machine at index 3 is selected, this call replaces the restored address and
            // port with "localhost" and "8000".
            HideButtons();
        }

        /// <summary>
        /// Unless the machine at index 3 is selected, the connection type is forced to code "1", so
        /// the serial group can only appear for that machine. Setting Type here fires
        /// TypeBox_SelectedIndexChanged, which calls back in, but the second call changes no index
        /// and so ends.
        /// </summary>
        private void HideButtons()
        {
            // Skips the forcing while TypeMachine has no items, before POS_Load binds its list.
            if (TypeMachine.Items.Count > 0)
            {
                if (TypeMachine.SelectedIndex != 3)
                {
                    Type.SelectedValue = "1";
                }
            }

            Type.Enabled = (TypeMachine.SelectedIndex == 3);
            InstService.Visible = (TypeMachine.SelectedIndex == 3);
            UnInstService.Visible = (TypeMachine.SelectedIndex == 3);
            StartService.Visible = (TypeMachine.SelectedIndex == 3);
            StopService.Visible = (TypeMachine.SelectedIndex == 3);
            groupSoftPos.Visible = false;

            // Type index 0 is network and index 1 is serial, matching codes "1" and "2" in
            // POS_Load.
            groupIP.Visible = (Type.SelectedIndex == 0);
            groupComm.Visible = (Type.SelectedIndex == 1);

            if (TypeMachine.SelectedIndex == 3)
            {
                // The service buttons sit at y 80 and 117 inside groupIP, so the group is tall
                // only when they are shown and shrinks to 75 otherwise. The top-down flow panel
                // then moves the next visible group up.
                groupIP.Height = 154;

                IpAddress.Text = "localhost";
                Port.Text = "8000";
            }
            else if (TypeMachine.SelectedIndex == 4)
            {
                // Index 4 uses only the client, secret and terminal IDs, so both connection groups
                // are hidden whatever Type holds.
                groupSoftPos.Visible = true;

                groupIP.Visible = false; groupComm.Visible = false;
            }
            else
            {
                groupIP.Height = 75;
            }
        }

        private void ShowError(string errorMsg)
        {
            MessageBox.Show(errorMsg, "Caltatra Device Connector", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Chooses the lines by the same precedence as the form: machine index 4 first, then serial
        /// type, else network. For example, a serial save with Com3, 9600 baud and timeout 30
        /// writes Type=2, Com=3, Baud=1, TypeMachine=4, Timeout=30. CreateEuronetIni runs after
        /// every branch.
        /// </summary>
        private void WriteCfgFile()
        {
            if (TypeMachine.SelectedIndex == 4)
            {
                string[] lines = {
                    "Type=" + Type.SelectedValue,
                    "ClientID=" + ClientID.Text,
                    "SecretID=" + ValteVel.Services.POS.EncryptPassword(SecretID.Text),
                    "TypeMachine=" + TypeMachine.SelectedValue,
                    "TerminalID=" + TerminalID.Text
                };
                new ValteVel.Configs.POS().Write(lines);
            }
            else if (Type.SelectedIndex == 1)
            {
                string[] lines = {
                    "Type=" + Type.SelectedValue,
                    "Com=" + Com.SelectedValue,
                    "Baud=" + Baud.SelectedValue,
                    "TypeMachine=" + TypeMachine.SelectedValue,
                    "Timeout=" + Timeout.Text
                };
                new ValteVel.Configs.POS().Write(lines);
            }
            else
            {
                string[] lines = {
                    "Type=" + Type.SelectedValue,
                    "IpAddress=" + IpAddress.Text,
                    "Port=" + Port.Text,
                    "TypeMachine=" + TypeMachine.SelectedValue
                };
                new ValteVel.Configs.POS().Write(lines);
            }

            ValteVel.Services.POS.CreateEuronetIni();
        }

        /// <summary>
        /// Shared by OK and Apply, and the button's Text decides whether the form closes after
        /// saving. On an exception nothing closes: the wait cursor is cleared, the message is
        /// shown, and Apply stays enabled so the user can retry.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            this.UseWaitCursor = true;
            string action = (sender as Button).Text;

            try
            {
                WriteCfgFile();

                if (action == "OK")
                {
                    this.Close();
                }
                else
                {
                    applyBtn.Enabled = false;
                    this.UseWaitCursor = false;
                }
            }
            catch (Exception ex)
            {
                this.UseWaitCursor = false;
                ShowError(ex.Message);
            }
        }

        private void TypeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            applyBtn.Enabled = true;

            HideButtons();
        }

        /// <summary>
        /// Any key pressed in an input field, including navigation keys, marks the form as changed.
        /// </summary>
        private void Form_Dirty(object sender, KeyEventArgs e)
        {
            applyBtn.Enabled = true;
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// SelectedValueChanged also fires while the list is being bound and when POS_Show restores
        /// the selection.
        /// </summary>
        private void typeMachine_SelectedValueChanged(object sender, EventArgs e)
        {
            applyBtn.Enabled = true;

            HideButtons();
        }

        /// <summary>
        /// Each service call reports failure only by returning false. These buttons are visible
        /// only for the machine at index 3.
        /// </summary>
        private void InstService_Click(object sender, EventArgs e)
        {
            if (!ValteVel.Services.POS.InstallAndStart())
                ShowError("Failed to install service");
        }

        private void UnInstService_Click(object sender, EventArgs e)
        {
            if (!ValteVel.Services.POS.UnInstallSrv())
                ShowError("Failed to uninstall service");
        }

        private void StartService_Click(object sender, EventArgs e)
        {
            if (!ValteVel.Services.POS.StartStopService(true))
                ShowError("Failed to start service");
        }

        private void StopService_Click(object sender, EventArgs e)
        {
            if (!ValteVel.Services.POS.StartStopService(false))
                ShowError("Failed to stop service");
        }

        /// <summary>
        /// Rejects any typed character that is neither a digit nor a control character, so
        /// Backspace still works in Port and Timeout.
        /// </summary>
        private void OnlyIntKeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = !Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar);
        }

        /// <summary>
        /// Disposes components only when it exists, then runs the Form's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires the handlers: Load to POS_Load, Shown to POS_Show, both OK
        /// and Apply to OK_Click, and KeyDown on the input fields to Form_Dirty. Apply starts
        /// disabled.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(POS));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.groupIP = new System.Windows.Forms.GroupBox();
            this.IpAddress = new System.Windows.Forms.TextBox();
            this.StopService = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.StartService = new System.Windows.Forms.Button();
            this.UnInstService = new System.Windows.Forms.Button();
            this.Port = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.InstService = new System.Windows.Forms.Button();
            this.groupComm = new System.Windows.Forms.GroupBox();
            this.Com = new System.Windows.Forms.ComboBox();
            this.Baud = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.Timeout = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupSoftPos = new System.Windows.Forms.GroupBox();
            this.SecretID = new System.Windows.Forms.TextBox();
            this.ClientID = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.TerminalID = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.TypeMachine = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.Type = new System.Windows.Forms.ComboBox();
            this.IPAdressLabel = new System.Windows.Forms.Label();
            this.OKbtn = new System.Windows.Forms.Button();
            this.applyBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupIP.SuspendLayout();
            this.groupComm.SuspendLayout();
            this.groupSoftPos.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.flowLayoutPanel1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.TypeMachine);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.Type);
            this.groupBox1.Controls.Add(this.IPAdressLabel);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(500, 422);
            this.groupBox1.TabIndex = 29;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Μηχανισμός καρτών";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.groupIP);
            this.flowLayoutPanel1.Controls.Add(this.groupComm);
            this.flowLayoutPanel1.Controls.Add(this.groupSoftPos);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(2, 67);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(488, 323);
            this.flowLayoutPanel1.TabIndex = 39;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // groupIP
            // 
            this.groupIP.Controls.Add(this.IpAddress);
            this.groupIP.Controls.Add(this.StopService);
            this.groupIP.Controls.Add(this.label2);
            this.groupIP.Controls.Add(this.StartService);
            this.groupIP.Controls.Add(this.UnInstService);
            this.groupIP.Controls.Add(this.Port);
            this.groupIP.Controls.Add(this.label3);
            this.groupIP.Controls.Add(this.InstService);
            this.groupIP.Cursor = System.Windows.Forms.Cursors.Default;
            this.groupIP.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupIP.Location = new System.Drawing.Point(3, 3);
            this.groupIP.Name = "groupIP";
            this.groupIP.Size = new System.Drawing.Size(482, 154);
            this.groupIP.TabIndex = 45;
            this.groupIP.TabStop = false;
            this.groupIP.Text = "Σύνδεση";
            // 
            // IpAddress
            // 
            this.IpAddress.Location = new System.Drawing.Point(11, 41);
            this.IpAddress.Name = "IpAddress";
            this.IpAddress.Size = new System.Drawing.Size(218, 20);
            this.IpAddress.TabIndex = 34;
            this.IpAddress.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_Dirty);
            // 
            // StopService
            // 
            this.StopService.Location = new System.Drawing.Point(264, 117);
            this.StopService.Margin = new System.Windows.Forms.Padding(2);
            this.StopService.Name = "StopService";
            this.StopService.Size = new System.Drawing.Size(137, 23);
            this.StopService.TabIndex = 38;
            this.StopService.Text = "Παύση Service";
            this.StopService.UseVisualStyleBackColor = true;
            this.StopService.Click += new System.EventHandler(this.StopService_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 28;
            this.label2.Text = "IP Address:";
            // 
            // StartService
            // 
            this.StartService.Location = new System.Drawing.Point(264, 80);
            this.StartService.Margin = new System.Windows.Forms.Padding(2);
            this.StartService.Name = "StartService";
            this.StartService.Size = new System.Drawing.Size(137, 23);
            this.StartService.TabIndex = 37;
            this.StartService.Text = "Έναρξη Service";
            this.StartService.UseVisualStyleBackColor = true;
            this.StartService.Click += new System.EventHandler(this.StartService_Click);
            // 
            // UnInstService
            // 
            this.UnInstService.Location = new System.Drawing.Point(12, 117);
            this.UnInstService.Margin = new System.Windows.Forms.Padding(2);
            this.UnInstService.Name = "UnInstService";
            this.UnInstService.Size = new System.Drawing.Size(137, 23);
            this.UnInstService.TabIndex = 34;
            this.UnInstService.Text = "Απεγκατάσταση Service";
            this.UnInstService.UseVisualStyleBackColor = true;
            this.UnInstService.Click += new System.EventHandler(this.UnInstService_Click);
            // 
            // Port
            // 
            this.Port.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.Port.Location = new System.Drawing.Point(252, 41);
            this.Port.Name = "Port";
            this.Port.Size = new System.Drawing.Size(224, 20);
            this.Port.TabIndex = 29;
            this.Port.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_Dirty);
            this.Port.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnlyIntKeyPress);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(251, 25);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(29, 13);
            this.label3.TabIndex = 30;
            this.label3.Text = "Port:";
            // 
            // InstService
            // 
            this.InstService.Location = new System.Drawing.Point(12, 80);
            this.InstService.Margin = new System.Windows.Forms.Padding(2);
            this.InstService.Name = "InstService";
            this.InstService.Size = new System.Drawing.Size(137, 23);
            this.InstService.TabIndex = 33;
            this.InstService.Text = "Εγκατάσταση Service";
            this.InstService.UseVisualStyleBackColor = true;
            this.InstService.Click += new System.EventHandler(this.InstService_Click);
            // 
            // groupComm
            // 
            this.groupComm.Controls.Add(this.Com);
            this.groupComm.Controls.Add(this.Baud);
            this.groupComm.Controls.Add(this.label7);
            this.groupComm.Controls.Add(this.Timeout);
            this.groupComm.Controls.Add(this.label6);
            this.groupComm.Controls.Add(this.label5);
            this.groupComm.Location = new System.Drawing.Point(3, 163);
            this.groupComm.Name = "groupComm";
            this.groupComm.Size = new System.Drawing.Size(481, 138);
            this.groupComm.TabIndex = 46;
            this.groupComm.TabStop = false;
            this.groupComm.Text = "Σύνδεση";
            // 
            // Com
            // 
            this.Com.FormattingEnabled = true;
            this.Com.Location = new System.Drawing.Point(12, 42);
            this.Com.Name = "Com";
            this.Com.Size = new System.Drawing.Size(217, 21);
            this.Com.TabIndex = 46;
            this.Com.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_Dirty);
            // 
            // Baud
            // 
            this.Baud.FormattingEnabled = true;
            this.Baud.Location = new System.Drawing.Point(251, 42);
            this.Baud.Name = "Baud";
            this.Baud.Size = new System.Drawing.Size(224, 21);
            this.Baud.TabIndex = 45;
            this.Baud.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_Dirty);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(8, 82);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(48, 13);
            this.label7.TabIndex = 44;
            this.label7.Text = "Timeout:";
            // 
            // Timeout
            // 
            this.Timeout.Location = new System.Drawing.Point(9, 98);
            this.Timeout.Name = "Timeout";
            this.Timeout.Size = new System.Drawing.Size(220, 20);
            this.Timeout.TabIndex = 41;
            this.Timeout.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_Dirty);
            this.Timeout.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnlyIntKeyPress);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 26);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(39, 13);
            this.label6.TabIndex = 43;
            this.label6.Text = "Comm:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(251, 26);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 13);
            this.label5.TabIndex = 42;
            this.label5.Text = "Baudrate:";
            // 
            // groupSoftPos
            // 
            this.groupSoftPos.Controls.Add(this.SecretID);
            this.groupSoftPos.Controls.Add(this.ClientID);
            this.groupSoftPos.Controls.Add(this.label8);
            this.groupSoftPos.Controls.Add(this.TerminalID);
            this.groupSoftPos.Controls.Add(this.label9);
            this.groupSoftPos.Controls.Add(this.label10);
            this.groupSoftPos.Location = new System.Drawing.Point(3, 307);
            this.groupSoftPos.Name = "groupSoftPos";
            this.groupSoftPos.Size = new System.Drawing.Size(481, 138);
            this.groupSoftPos.TabIndex = 47;
            this.groupSoftPos.TabStop = false;
            this.groupSoftPos.Text = "Σύνδεση";
            // 
            // SecretID
            // 
            this.SecretID.Location = new System.Drawing.Point(252, 42);
            this.SecretID.Name = "SecretID";
            this.SecretID.Size = new System.Drawing.Size(223, 20);
            this.SecretID.TabIndex = 47;
            this.SecretID.UseSystemPasswordChar = true;
            this.SecretID.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_Dirty);
            // 
            // ClientID
            // 
            this.ClientID.Location = new System.Drawing.Point(12, 42);
            this.ClientID.Name = "ClientID";
            this.ClientID.Size = new System.Drawing.Size(217, 20);
            this.ClientID.TabIndex = 46;
            this.ClientID.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_Dirty);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 82);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(64, 13);
            this.label8.TabIndex = 44;
            this.label8.Text = "Terminal ID:";
            // 
            // TerminalID
            // 
            this.TerminalID.Location = new System.Drawing.Point(9, 98);
            this.TerminalID.Name = "TerminalID";
            this.TerminalID.Size = new System.Drawing.Size(220, 20);
            this.TerminalID.TabIndex = 41;
            this.TerminalID.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form_Dirty);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 26);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(50, 13);
            this.label9.TabIndex = 43;
            this.label9.Text = "Client ID:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(251, 26);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(55, 13);
            this.label10.TabIndex = 42;
            this.label10.Text = "Secret ID:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(86, 13);
            this.label4.TabIndex = 36;
            this.label4.Text = "Τύπος μηχανής:";
            // 
            // TypeMachine
            // 
            this.TypeMachine.BackColor = System.Drawing.Color.White;
            this.TypeMachine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TypeMachine.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.TypeMachine.FormattingEnabled = true;
            this.TypeMachine.Location = new System.Drawing.Point(8, 40);
            this.TypeMachine.Name = "TypeMachine";
            this.TypeMachine.Size = new System.Drawing.Size(230, 21);
            this.TypeMachine.TabIndex = 35;
            this.TypeMachine.SelectedValueChanged += new System.EventHandler(this.typeMachine_SelectedValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(258, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 27;
            this.label1.Text = "Τύπος:";
            // 
            // Type
            // 
            this.Type.BackColor = System.Drawing.Color.White;
            this.Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Type.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.Type.FormattingEnabled = true;
            this.Type.Location = new System.Drawing.Point(260, 40);
            this.Type.Name = "Type";
            this.Type.Size = new System.Drawing.Size(230, 21);
            this.Type.TabIndex = 1;
            this.Type.SelectedIndexChanged += new System.EventHandler(this.TypeBox_SelectedIndexChanged);
            // 
            // IPAdressLabel
            // 
            this.IPAdressLabel.AutoSize = true;
            this.IPAdressLabel.Location = new System.Drawing.Point(242, 18);
            this.IPAdressLabel.Name = "IPAdressLabel";
            this.IPAdressLabel.Size = new System.Drawing.Size(0, 13);
            this.IPAdressLabel.TabIndex = 2;
            // 
            // OKbtn
            // 
            this.OKbtn.Location = new System.Drawing.Point(275, 440);
            this.OKbtn.Name = "OKbtn";
            this.OKbtn.Size = new System.Drawing.Size(75, 23);
            this.OKbtn.TabIndex = 32;
            this.OKbtn.Text = "OK";
            this.OKbtn.UseVisualStyleBackColor = true;
            this.OKbtn.Click += new System.EventHandler(this.OK_Click);
            // 
            // applyBtn
            // 
            this.applyBtn.Enabled = false;
            this.applyBtn.Location = new System.Drawing.Point(437, 440);
            this.applyBtn.Name = "applyBtn";
            this.applyBtn.Size = new System.Drawing.Size(75, 23);
            this.applyBtn.TabIndex = 31;
            this.applyBtn.Text = "Apply";
            this.applyBtn.UseVisualStyleBackColor = true;
            this.applyBtn.Click += new System.EventHandler(this.OK_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Location = new System.Drawing.Point(356, 440);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 30;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // POS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(524, 472);
            this.Controls.Add(this.OKbtn);
            this.Controls.Add(this.applyBtn);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "POS";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "POS";
            this.Load += new System.EventHandler(this.POS_Load);
            this.Shown += new System.EventHandler(this.POS_Show);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.groupIP.ResumeLayout(false);
            this.groupIP.PerformLayout();
            this.groupComm.ResumeLayout(false);
            this.groupComm.PerformLayout();
            this.groupSoftPos.ResumeLayout(false);
            this.groupSoftPos.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
