/*
 * A Windows Forms settings dialog that loads stored options into the address, user name, API key
 * and log fields, checks the credentials against the service on a worker thread through
 * TortaliaMTServiceHelper, and then fills the group and engine lists. A login check runs
 * LoginCore, CheckLogin, HandleLoginFinished and SetLoginStatus in that order, and SetLoginStatus
 * decides whether the group and engine boxes and OK are usable. The field loginResult holds the
 * latest attempt and is read again when engines are filled and when the form closes. The options
 * property must be set before the form loads. Closing with OK after a successful login writes the
 * verified credentials, log settings, group and engine back into options.
 */
using MemoQ.MTInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DraviRio
{
    public partial class TortaliaMTOptionsForm : Form
    {
        private MemoQ.MTInterfaces.IEnvironment environment;

        Label lblUserName;
        Label lblPassword;
        TextBox tbUserName;
        TextBox tbApiKey;
        Button btnOK;
        Button btnCancel;
        LinkLabel lnkRetrieveLangs;
        TextBox tbBaseURL;
        Label lblBaseURL;
        Label lblGroup;
        Label lblEngine;
        ComboBox cbGroup;
        ComboBox cbEngine;
        private CheckBox chLogEnabled;
        private Label lblMatchPatchWarning;
        private Label lblMatchPatchSetting;
        private TextBox tbLogPath;
        private Label lblLogPath;

        private delegate void LoginDelegate(string userName, string apiKey);

        /// <summary>
        /// Result of the most recent login attempt, null until the first one. SetLoginStatus,
        /// FillEngines and the closing handler all read it, so it must be assigned before
        /// HandleLoginFinished runs.
        /// </summary>
        LoginResult loginResult;
        /// <summary>
        /// Created in OnLoad, not in the constructor, because it is built from options, which is
        /// only set after construction.
        /// </summary>
        TortaliaMTServiceHelper globMTServiceHelper;
        LanguageHelper languageHelper;
        /// <summary>
        /// Must be set by the caller before the form is shown, since OnLoad dereferences it at
        /// once. It is changed in place, both by the log checkbox and on closing with OK.
        /// </summary>
        internal TortaliaMTOptions options { get; set; }

        /// <summary>
        /// InitializeComponent must run before LocalizeContent, because the controls it sets text
        /// on are created there.
        /// </summary>
        public TortaliaMTOptionsForm(MemoQ.MTInterfaces.IEnvironment environment)
        {
            InitializeComponent();
            this.environment = environment;
            LocalizeContent();
        }

        /// <summary>
        /// Because this is async, the form appears while the stored credentials are still being
        /// checked. base.OnLoad runs first so that Load handlers see the form before any login
        /// starts.
        /// </summary>
        protected override async void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // Logging is set up before any login, so the Log.isLog checks below already know
            // whether errors go to the file or to message boxes.
            Log.InitializeLog(options);

            // An empty address, as on first use, is left for the user to type.
            if (!string.IsNullOrEmpty(options.GeneralSettings.BaseURL))
            {
                Uri uri = new Uri(options.GeneralSettings.BaseURL);
                options.GeneralSettings.BaseURL = uri.Scheme + "://" + uri.Authority;
            }
            // Each assignment raises tbUserNamePassword_TextChanged, which disables OK. The login
            // status set at the end of this method decides the final state.
            tbBaseURL.Text = options.GeneralSettings.BaseURL;
            tbUserName.Text = options.SecureSettings.UserName;
            tbApiKey.Text = options.SecureSettings.ApiKey;
            tbLogPath.Text = options.GeneralSettings.logPath;
            chLogEnabled.Checked = options.GeneralSettings.logEnabled;

            // The two helpers refer to each other: the language helper is built from the service
            // helper, and then handed back to it.
            globMTServiceHelper = new TortaliaMTServiceHelper(options);
            languageHelper = new LanguageHelper(options, globMTServiceHelper);
            globMTServiceHelper.languageHelper = languageHelper;

            // The automatic check runs only when all three stored values are present. Otherwise
            // the form starts logged out, and with loginResult still null only the Enabled flags
            // are set.
            if (!string.IsNullOrEmpty(options.GeneralSettings.BaseURL) && !string.IsNullOrEmpty(options.SecureSettings.ApiKey) && !string.IsNullOrEmpty(options.SecureSettings.UserName))
            {
                await CheckLogin(options.GeneralSettings.BaseURL, options.SecureSettings.UserName, options.SecureSettings.ApiKey);
            }
            else
            {
                SetLoginStatus(false);
            }
        }

        /// <summary>
        /// Only these controls are localized. The log path label and the two warning labels keep
        /// their designer text.
        /// </summary>
        private void LocalizeContent()
        {
            this.Text = LocalizationHelper.Instance.GetResourceString("OptionsFormCaption");
            lblBaseURL.Text = LocalizationHelper.Instance.GetResourceString("BaseURLLabelText");
            lblUserName.Text = LocalizationHelper.Instance.GetResourceString("UserNameLabelText");
            lblPassword.Text = LocalizationHelper.Instance.GetResourceString("PasswordLabelText");
            lnkRetrieveLangs.Text = LocalizationHelper.Instance.GetResourceString("RetrieveLanguagesLinkText");
            lblGroup.Text = LocalizationHelper.Instance.GetResourceString("GroupLabelText");
            lblEngine.Text = LocalizationHelper.Instance.GetResourceString("EngineLabelText");
            btnOK.Text = LocalizationHelper.Instance.GetResourceString("OkButtonText");
            btnCancel.Text = LocalizationHelper.Instance.GetResourceString("CancelButtonText");
            chLogEnabled.Text = LocalizationHelper.Instance.GetResourceString("chLogEnabledText");
        }

        /// <summary>
        /// Shared by the address, user name and API key boxes. Any edit disables OK, so new values
        /// must pass a fresh check before they can be saved. The link is enabled only when all
        /// three boxes are non-empty.
        /// </summary>
        private void tbUserNamePassword_TextChanged(object sender, System.EventArgs e)
        {
            lnkRetrieveLangs.Enabled = !string.IsNullOrEmpty(tbBaseURL.Text) && !string.IsNullOrEmpty(tbUserName.Text) && !string.IsNullOrEmpty(tbApiKey.Text);
            btnOK.Enabled = false;
        }
        /// <summary>
        /// An async void event handler has no caller to receive its exceptions, so they are caught
        /// here and turned into a logged-out state.
        /// </summary>
        private async void lnkRetrieveLangs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // These controls are re-enabled by HandleLoginFinished once the login attempt
                // ends, or by the catch below when it fails before that, such as on an address
                // with no scheme.
                setControlsEnabledState(false);
                btnOK.Enabled = false;

                // Relative or malformed text makes the Uri constructor throw UriFormatException,
                // which the catch below reports.
                Uri uri = new Uri(tbBaseURL.Text);
                string baseURL = uri.Scheme + "://" + uri.Authority;
                await CheckLogin(baseURL, tbUserName.Text, tbApiKey.Text);
            }
            catch (Exception ex)
            {
                // Errors go to the log file when logging is active and to a message box otherwise;
                // the other error paths in this form follow the same rule.
                if (Log.isLog)
                {
                    Log.AddLog("Error while checking login credentials: " + ex.Message, true);
                }
                else
                {
                    MessageBox.Show("Error while checking login credentials: " + ex.Message, "Login error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                setControlsEnabledState(true);
                SetLoginStatus(false);
            }


        }


        private async Task CheckLogin(string baseURL, string userName, string apiKey)
        {
            loginResult = await LoginCore(baseURL, userName, apiKey);
            // The address box is set only on success, showing the trimmed form that the login
            // used. It is set before HandleLoginFinished, whose login status then overrides what
            // the box's TextChanged handler disables.
            if (loginResult.LoginSuccessful == true)
            {
                tbBaseURL.Text = baseURL;
            }
            HandleLoginFinished();
        }

        /// <summary>
        /// Exceptions from the service are folded into the returned result rather than thrown, so
        /// callers can branch on it without a try block.
        /// </summary>
        private async Task<LoginResult> LoginCore(string baseURL, string userName, string apikey)
        {
            
            LoginResult loginResult = new LoginResult { BaseURL = baseURL, UserName = userName, ApiKey = apikey };
            try
            {
                // Login runs on the thread pool so the dialog stays responsive. The await then
                // resumes on the UI thread, which is what lets CheckLogin touch controls
                // afterwards.
                await Task.Run(() =>
                {
                    // The local variable is captured by the lambda and passed by ref, so whatever
                    // object Login leaves in it is the one returned below.
                    globMTServiceHelper.Login(ref loginResult);
                });
            }
            catch (Exception ex)
            {
                loginResult.LoginSuccessful = false;
                // Setting Exception lets HandleLoginFinished report a communication failure
                // separately from rejected credentials, since it tests Exception before
                // LoginSuccessful.
                loginResult.Exception = ex;
            }

            return loginResult;
        }

        private void HandleLoginFinished()
        {
            // The form may have been closed while the login was awaited, and its controls must not
            // be touched after that.
            if (this.IsDisposed == false)
            {
                if (loginResult.Exception != null)
                {
                    string caption = LocalizationHelper.Instance.GetResourceString("CommunicationErrorCaption");
                    string text = LocalizationHelper.Instance.GetResourceString("CommunicationErrorText");
                    
                    if (Log.isLog)
                    {
                        
                        // The localized text is a format string that takes the exception message
                        // as its first argument.
                        Log.AddLog(string.Format(text, loginResult.Exception.Message), true);
                    }
                    else
                    {
                        MessageBox.Show(this, string.Format(text, loginResult.Exception.Message), caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else if (loginResult.LoginSuccessful == false)
                {
                    string caption = LocalizationHelper.Instance.GetResourceString("InvalidUserNameCaption");
                    string text = LocalizationHelper.Instance.GetResourceString("InvalidUserNameText");
                    
                    if (Log.isLog)
                    {
                        Log.AddLog(text, true);
                    }
                    else
                    {
                        MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    Log.AddLog("Login successful", false);
                }
                // All inputs are enabled first. SetLoginStatus then narrows this: after a failure
                // the group and engine boxes are disabled again and the check link stays enabled.
                setControlsEnabledState(true);
                SetLoginStatus(loginResult.LoginSuccessful);
            }

        }

        /// <summary>
        /// The Enabled flags follow the argument alone. The lists are refilled only when
        /// loginResult also reports success, so a call while loginResult is null just sets the
        /// flags.
        /// </summary>
        private void SetLoginStatus(bool isLoginSuccess)
        {
            //Login status
            lnkRetrieveLangs.Enabled = !isLoginSuccess;
            cbGroup.Enabled = isLoginSuccess;
            cbEngine.Enabled = isLoginSuccess;
            btnOK.Enabled = isLoginSuccess;
            if (isLoginSuccess == true && loginResult != null && loginResult.LoginSuccessful)
            {
                Dictionary<int, string> groups = globMTServiceHelper.GetGroups(loginResult);
                if (groups.Count > 0)
                {
                    // The groups are sorted by name. This is a lazy query, enumerated once by
                    // ToList and again by First.
                    var sortedDict = groups.AsEnumerable().OrderBy(x => x.Value);
                    // The handler is detached while binding and selecting, so FillEngines runs
                    // once with the final selection, at the end of this block, instead of once per
                    // intermediate change.
                    cbGroup.SelectedIndexChanged -= this.cbGroup_SelectedIndexChanged;
                    cbGroup.DataSource = new BindingSource(sortedDict.ToList(), null);
                    cbGroup.DisplayMember = "Value";
                    cbGroup.ValueMember = "Key";
                    int sel = -1;
                    // A saved group is kept only if the service still lists it; -1 means none was
                    // saved. For example, with groups {5: Legal, 2: Medical} and a saved ID of 9,
                    // the sorted list starts with Legal, so 5 is selected.
                    if (options.GeneralSettings.GroupID != -1 && groups.ContainsKey(options.GeneralSettings.GroupID))
                    {
                        sel = options.GeneralSettings.GroupID;
                    }
                    else
                    {
                        sel = sortedDict.First().Key;
                    }
                    cbGroup.SelectedValue = sel;
                    cbGroup.SelectedIndexChanged += this.cbGroup_SelectedIndexChanged;
                    FillEngines(sel);
                }
                else
                {
                    // Items can only be cleared once a bound list is unbound. The handler is
                    // detached, as above, so no engines are filled for the emptied selection.
                    cbGroup.SelectedIndexChanged -= this.cbGroup_SelectedIndexChanged;
                    cbGroup.DataSource = null;
                    cbGroup.SelectedIndexChanged += this.cbGroup_SelectedIndexChanged;
                    cbGroup.Items.Clear();
                    cbEngine.DataSource = null;
                    cbEngine.Items.Clear();
                }
            }
        }

        private void cbGroup_SelectedIndexChanged(object sender, System.EventArgs e)
        {

            // SelectedValue is the group's dictionary key, because ValueMember is "Key".
            FillEngines((int)cbGroup.SelectedValue);
        }

        /// <summary>
        /// Fetches the group's engines and adds two fixed entries to them, so the bound list is
        /// never empty, then selects the saved engine or the first in display order.
        /// </summary>
        private void FillEngines(int selectedGroupID)
        {
            try
            {
                if (loginResult != null)
                {
                    List<TortaliaEngine> engines = globMTServiceHelper.GetEngines(loginResult, selectedGroupID);

                    // The two added entries use IDs -2 and -3, which differ from the -1 that means
                    // no engine was saved.
                    TortaliaEngine stockEngine = new TortaliaEngine
                    {
                        Name = "--- Stock engine if available ---",
                        EngineID = -2,
                        SourceLanguage = "",
                        TargetLanguage = "",
                        GroupID = -1
                    };
                    engines.Add(stockEngine);
                    TortaliaEngine matchEngine = new TortaliaEngine
                    {
                        Name = "--- Engine with matching language pair ---",
                        EngineID = -3,
                        SourceLanguage = "",
                        TargetLanguage = "",
                        GroupID = -1
                    };
                    engines.Add(matchEngine);
                    if (engines.Count > 0)
                    {
                        var sortedEngines = engines.OrderBy(x => x.DisplayName);
                        cbEngine.DataSource = new BindingSource(sortedEngines.ToList(), null);
                        cbEngine.DisplayMember = "DisplayName";
                        cbEngine.ValueMember = "EngineID";
                        TortaliaEngine engine = null;
                        // The saved engine is restored only if exactly one listed engine has its
                        // ID. This includes a saved fixed entry, such as ID -2. Otherwise the
                        // first entry by DisplayName is chosen.
                        if (options.GeneralSettings.TortaliaEngine.EngineID != -1 && engines.Where(x => x.EngineID == options.GeneralSettings.TortaliaEngine.EngineID).Count() == 1)
                        {
                            engine = engines.Where(x => x.EngineID == options.GeneralSettings.TortaliaEngine.EngineID).First();
                        }
                        else
                        {
                            engine = sortedEngines.First();
                        }
                        // Selection works by value because ValueMember is EngineID.
                        cbEngine.SelectedValue = engine.EngineID;
                    }
                    else
                    {
                        cbEngine.DataSource = null;
                        cbEngine.Items.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is only reported; the engine box keeps whatever it showed before.
                if (Log.isLog)
                {
                    Log.AddLog("Populating the list of available engines failed: " + ex.Message, true);
                }
                else
                {
                    MessageBox.Show("Populating the list of available engines failed: " + ex.Message, "Populate error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            
        }

        /// <summary>
        /// The OK button and the log fields are not touched here; callers set OK themselves.
        /// </summary>
        private void setControlsEnabledState(bool enabled)
        {
            tbBaseURL.Enabled = enabled;
            tbUserName.Enabled = enabled;
            tbApiKey.Enabled = enabled;
            cbGroup.Enabled = enabled;
            cbEngine.Enabled = enabled;
            lnkRetrieveLangs.Enabled = enabled;
        }

        /// <summary>
        /// Nothing is saved on Cancel or without a successful login. The log checkbox, however, has
        /// already written its state into options as it changed.
        /// </summary>
        private void TortaliaMTOptionsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK && loginResult != null && loginResult.LoginSuccessful)
            {
                // Credentials come from loginResult, which holds exactly the values the successful
                // check used.
                options.GeneralSettings.BaseURL = loginResult.BaseURL;
                options.SecureSettings.UserName = loginResult.UserName;
                options.SecureSettings.ApiKey = loginResult.ApiKey;
                options.GeneralSettings.logEnabled = chLogEnabled.Checked;
                options.GeneralSettings.logPath = tbLogPath.Text;
                // Logging is reinitialized so it follows the saved log path and enabled flag.
                Log.InitializeLog(options);

                if(cbGroup.Items.Count > 0 && cbGroup.SelectedItem != null)
                {
                    options.GeneralSettings.GroupID = (int)cbGroup.SelectedValue;
                }
                else
                {
                    options.GeneralSettings.GroupID = -1;
                }

                if (cbEngine.Items.Count > 0 && cbEngine.SelectedItem != null)
                {
                    // The bound TortaliaEngine object itself is stored, and it may be one of the
                    // two fixed entries.
                    options.GeneralSettings.TortaliaEngine = (TortaliaEngine)cbEngine.SelectedItem;
                }
                else
                {
                    options.GeneralSettings.TortaliaEngine = new TortaliaEngine();
                }

            }
        }

        /// <summary>
        /// The change reaches options and Log at once, before OK is pressed, so logging during
        /// later login checks already follows the checkbox. The path box is editable only while
        /// logging is on.
        /// </summary>
        private void chLogEnabled_CheckedChanged(object sender, System.EventArgs e)
        {
            options.GeneralSettings.logEnabled = chLogEnabled.Checked;
            options.GeneralSettings.logPath = tbLogPath.Text;
            tbLogPath.Enabled = options.GeneralSettings.logEnabled;
            Log.InitializeLog(options);
        }
    }


    partial class TortaliaMTOptionsForm
    {

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose and not from a finalizer.
            // base.Dispose then releases the form and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.tbApiKey = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lnkRetrieveLangs = new System.Windows.Forms.LinkLabel();
            this.tbBaseURL = new System.Windows.Forms.TextBox();
            this.lblBaseURL = new System.Windows.Forms.Label();
            this.lblGroup = new System.Windows.Forms.Label();
            this.lblEngine = new System.Windows.Forms.Label();
            this.cbGroup = new System.Windows.Forms.ComboBox();
            this.cbEngine = new System.Windows.Forms.ComboBox();
            this.chLogEnabled = new System.Windows.Forms.CheckBox();
            this.lblMatchPatchWarning = new System.Windows.Forms.Label();
            this.lblMatchPatchSetting = new System.Windows.Forms.Label();
            this.tbLogPath = new System.Windows.Forms.TextBox();
            this.lblLogPath = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(8, 40);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(152, 16);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "User name";
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(8, 67);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(152, 16);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "API-key";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(109, 36);
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(345, 20);
            this.tbUserName.TabIndex = 2;
            this.tbUserName.TextChanged += new System.EventHandler(this.tbUserNamePassword_TextChanged);
            // 
            // tbApiKey
            // 
            this.tbApiKey.Location = new System.Drawing.Point(109, 63);
            this.tbApiKey.Name = "tbApiKey";
            this.tbApiKey.PasswordChar = '*';
            this.tbApiKey.Size = new System.Drawing.Size(345, 20);
            this.tbApiKey.TabIndex = 3;
            this.tbApiKey.TextChanged += new System.EventHandler(this.tbUserNamePassword_TextChanged);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(299, 304);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(379, 304);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lnkRetrieveLangs
            // 
            this.lnkRetrieveLangs.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lnkRetrieveLangs.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lnkRetrieveLangs.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.lnkRetrieveLangs.Location = new System.Drawing.Point(8, 95);
            this.lnkRetrieveLangs.Name = "lnkRetrieveLangs";
            this.lnkRetrieveLangs.Size = new System.Drawing.Size(376, 20);
            this.lnkRetrieveLangs.TabIndex = 4;
            this.lnkRetrieveLangs.TabStop = true;
            this.lnkRetrieveLangs.Text = "Check login";
            this.lnkRetrieveLangs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkRetrieveLangs_LinkClicked);
            // 
            // tbBaseURL
            // 
            this.tbBaseURL.Location = new System.Drawing.Point(109, 9);
            this.tbBaseURL.Name = "tbBaseURL";
            this.tbBaseURL.Size = new System.Drawing.Size(345, 20);
            this.tbBaseURL.TabIndex = 1;
            this.tbBaseURL.TextChanged += new System.EventHandler(this.tbUserNamePassword_TextChanged);
            // 
            // lblBaseURL
            // 
            this.lblBaseURL.Location = new System.Drawing.Point(8, 13);
            this.lblBaseURL.Name = "lblBaseURL";
            this.lblBaseURL.Size = new System.Drawing.Size(152, 16);
            this.lblBaseURL.TabIndex = 11;
            this.lblBaseURL.Text = "Base URL";
            // 
            // lblGroup
            // 
            this.lblGroup.Location = new System.Drawing.Point(7, 125);
            this.lblGroup.Name = "lblGroup";
            this.lblGroup.Size = new System.Drawing.Size(152, 16);
            this.lblGroup.TabIndex = 13;
            this.lblGroup.Text = "Group";
            // 
            // lblEngine
            // 
            this.lblEngine.Location = new System.Drawing.Point(8, 157);
            this.lblEngine.Name = "lblEngine";
            this.lblEngine.Size = new System.Drawing.Size(152, 16);
            this.lblEngine.TabIndex = 14;
            this.lblEngine.Text = "Engine";
            // 
            // cbGroup
            // 
            this.cbGroup.FormattingEnabled = true;
            this.cbGroup.Location = new System.Drawing.Point(109, 122);
            this.cbGroup.Name = "cbGroup";
            this.cbGroup.Size = new System.Drawing.Size(345, 21);
            this.cbGroup.TabIndex = 15;
            this.cbGroup.SelectedIndexChanged += new System.EventHandler(this.cbGroup_SelectedIndexChanged);
            // 
            // cbEngine
            // 
            this.cbEngine.FormattingEnabled = true;
            this.cbEngine.Location = new System.Drawing.Point(109, 154);
            this.cbEngine.Name = "cbEngine";
            this.cbEngine.Size = new System.Drawing.Size(345, 21);
            this.cbEngine.TabIndex = 16;
            // 
            // chLogEnabled
            // 
            this.chLogEnabled.AutoSize = true;
            this.chLogEnabled.Location = new System.Drawing.Point(10, 192);
            this.chLogEnabled.Name = "chLogEnabled";
            this.chLogEnabled.Size = new System.Drawing.Size(143, 17);
            this.chLogEnabled.TabIndex = 17;
            this.chLogEnabled.Text = "Logging to file is enabled";
            this.chLogEnabled.UseVisualStyleBackColor = true;
            this.chLogEnabled.CheckedChanged += new System.EventHandler(this.chLogEnabled_CheckedChanged);
            // 
            // lblMatchPatchWarning
            // 
            this.lblMatchPatchWarning.AutoSize = true;
            this.lblMatchPatchWarning.BackColor = System.Drawing.SystemColors.Control;
            this.lblMatchPatchWarning.ForeColor = System.Drawing.Color.Red;
            this.lblMatchPatchWarning.Location = new System.Drawing.Point(7, 262);
            this.lblMatchPatchWarning.Name = "lblMatchPatchWarning";
            this.lblMatchPatchWarning.Size = new System.Drawing.Size(347, 13);
            this.lblMatchPatchWarning.TabIndex = 19;
            this.lblMatchPatchWarning.Text = "Make sure to switch off the option to use MT for MatchPatch in memoQ!";
            // 
            // lblMatchPatchSetting
            // 
            this.lblMatchPatchSetting.AutoSize = true;
            this.lblMatchPatchSetting.BackColor = System.Drawing.SystemColors.Control;
            this.lblMatchPatchSetting.ForeColor = System.Drawing.Color.Red;
            this.lblMatchPatchSetting.Location = new System.Drawing.Point(7, 279);
            this.lblMatchPatchSetting.Name = "lblMatchPatchSetting";
            this.lblMatchPatchSetting.Size = new System.Drawing.Size(336, 13);
            this.lblMatchPatchSetting.TabIndex = 19;
            this.lblMatchPatchSetting.Text = "In MT settings, go to Settings tab and turn Off the MatchPatch option.";
            // 
            // tbLogPath
            // 
            this.tbLogPath.Location = new System.Drawing.Point(109, 215);
            this.tbLogPath.Name = "tbLogPath";
            this.tbLogPath.Size = new System.Drawing.Size(345, 20);
            this.tbLogPath.TabIndex = 20;
            // 
            // lblLogPath
            // 
            this.lblLogPath.Location = new System.Drawing.Point(8, 218);
            this.lblLogPath.Name = "lblLogPath";
            this.lblLogPath.Size = new System.Drawing.Size(95, 17);
            this.lblLogPath.TabIndex = 21;
            this.lblLogPath.Text = "Log file path";
            // 
            // TortaliaMTOptionsForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(461, 339);
            this.Controls.Add(this.lblLogPath);
            this.Controls.Add(this.tbLogPath);
            this.Controls.Add(this.lblMatchPatchSetting);
            this.Controls.Add(this.lblMatchPatchWarning);
            this.Controls.Add(this.chLogEnabled);
            this.Controls.Add(this.cbEngine);
            this.Controls.Add(this.cbGroup);
            this.Controls.Add(this.lblEngine);
            this.Controls.Add(this.lblGroup);
            this.Controls.Add(this.tbBaseURL);
            this.Controls.Add(this.lblBaseURL);
            this.Controls.Add(this.lnkRetrieveLangs);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbApiKey);
            this.Controls.Add(this.tbUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lblUserName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TortaliaMTOptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Tortalia MT plugin settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TortaliaMTOptionsForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }
}
