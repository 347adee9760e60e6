/*
 * A sign-in dialog that logs a user in through APIUtil, lists that user's locations and stores the
 * chosen location and its session token in a LocalConfig. On load, the config decides whether the
 * login group or the location group is enabled. A successful login saves the user token, then
 * fills the location list. Picking a location enables Set Location, which saves the location
 * fields, requests a location session and closes the form on success. _config, _locations and
 * _locationIDX are shared by these handlers. The caller reads HasNoLogin after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Utils;

namespace PhotoBooth.ImageProcessor
{
    public class LoginForm : Form
    {
        private System.ComponentModel.IContainer components;

        private GroupBox loginBox;
        private Button login;
        private TextBox password;
        private TextBox email;
        private Label label2;
        private Label label1;
        private Label label3;
        private GroupBox locationBox;
        private Button setLocation;
        private ListBox locList;

        #region Properties

        /// <summary>
        /// Replaced by the constructor that takes a config; the parameterless constructor keeps
        /// this fresh instance.
        /// </summary>
        private LocalConfig _config = new LocalConfig();
        private List<PhotoBooth.Base.Models.Base.Location> _locations = new List<PhotoBooth.Base.Models.Base.Location>();
        /// <summary>
        /// Index into _locations, kept in step with locList; -1 means nothing has been picked yet.
        /// </summary>
        private int _locationIDX = -1;
        private Button useExisting;
        private Button btnNoLogin;

        /// <summary>
        /// Set only by the no-login button, just before the form closes.
        /// </summary>
        public bool HasNoLogin { get; set; }
        /// <summary>
        /// Reflects only UserLoggedIn, so an app-only login still opens on the login group.
        /// </summary>
        protected bool IsLoggedIn
        {
            get { return _config.UserLoggedIn; }
        }
        #endregion

        #region Constructors
        public LoginForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chained this() builds the controls first; the config is swapped in before Load can
        /// read it.
        /// </summary>
        public LoginForm(LocalConfig config) : this()
        {
            _config = config;
            
        }
        #endregion

        #region Form Events

        private void LoginForm_Load(object sender, EventArgs e)
       
        {
            // This is only a notice; the form still opens with the stored state.
            if (_config.ExpiresSoon)
            {
                MessageBox.Show("Your session will expire soon. Please re-enter your credentials.");
            }

            // adding a check to allow user to view their login/location choices if they are already logged in
            useExisting.Enabled = useExisting.Visible = (_config.AppLoggedIn || _config.UserLoggedIn);

            // Both buttons start disabled. Login is enabled by CheckCreds once email and password
            // are both non-empty, and Set Location once a list item is selected. Filling email
            // from the config below fires CheckCreds, but the empty password keeps Login off.
            setLocation.Enabled = login.Enabled = false;
            // The inner assignment sets locationBox to IsLoggedIn, and loginBox gets the opposite,
            // so only one group is usable.
            loginBox.Enabled = !(locationBox.Enabled = IsLoggedIn);            

            // existing user
            email.Text = _config.UserEmail;

            // add button to allow them to use this app without login
            btnNoLogin.Visible = !_config.AppLoggedIn && !_config.UserLoggedIn;

            if (IsLoggedIn)
            {
                LoadLocations();
            }            
        }
      
        private void login_Click(object sender, EventArgs e)
        {
            try
            {
                // An exception from the API call or from saving the session lands in LoginFailed.
                var session = APIUtil.Login(email.Text, password.Text);
                LoginSuccess(session);
            }
            catch (Exception ex)
            {
                LoginFailed("Login failed:" + ex.Message);
            }
        }

        private void LoginSuccess(APISession session)
        {
            _config.UserTokenExpires = session.DateExpires;
            _config.UserID = session.ObjectGUID;
            _config.UserEmail = email.Text;
            _config.UserToken = session.Token;
            // Saved before LoadLocations, which reads UserToken and UserID back from _config.
            _config.Save();

            loginBox.Enabled = false;
            LoadLocations();
        }
        private void LoginFailed(string message)
        {
            // Reverses the enabled state set on load: the login group is on and the location group
            // is off.
            locationBox.Enabled = !(loginBox.Enabled = true);
            MessageBox.Show(message);           
        }

        private void LoadLocations()
        {
            try
            {
                // If UserID has no value, .Value throws and the catch below treats it like an API
                // error.
                List<PhotoBooth.Base.Models.Base.Location> locations = APIUtil.GetLocationsByUser(_config.UserToken, _config.UserID.Value);
                _locations.Clear();
                _locations.AddRange(locations);

                // Items are added in the same order as _locations, so a list index is also an
                // index into _locations.
                foreach (var loc in _locations)
                {
                    locList.Items.Add(loc.DescriptiveName);
                }

                // If the saved LocationID matches, for example, the third entry, idx is 2 and that
                // row is preselected. That raises SelectedIndexChanged, which enables Set
                // Location.
                int idx = _locations.FindIndex(l => l.GUID == _config.LocationID);
                if (idx > -1)
                {
                    locList.SelectedIndex = idx;
                }

                locationBox.Enabled = true;
            }
            catch (Exception ex)
            {
                // Setting the expiry to now marks the stored user session as expired.
                _config.UserTokenExpires = DateTime.UtcNow;
                _config.Save();
                // The login box opens again so the user can sign in anew.
                LoginFailed("Error loading locations: " + ex.Message);

            }
        }

        private void setLocation_Click(object sender, EventArgs e)
        {
            // _locationIDX is still -1 until the user picks a row, which sends the click to the
            // prompt below.
            if (_locationIDX > -1 && _locations.Count >= _locationIDX)
            {
                var loc = _locations[_locationIDX];
                var id = loc.GUID;
                _config.LocationID = id;
                _config.AccountID = loc.AccountID;
                _config.LocationName = loc.Name;
                _config.AccountName = loc.DescriptiveName;
                
                UploadAgent.ResetTemplates();

                // The location choice is saved before the session request. If that request fails,
                // the new location stays saved without a session.
                _config.Save();

                 try
                {
                    Base.Models.Base.APISession session = APIUtil.CreateLocationSession(_config.UserToken, id);
                    _config.Token = session.Token;
                    _config.TokenExpires = session.DateExpires;
                    _config.Save();

                    Close();
                }
                catch (Exception ex)
                {
                    // The location token is cleared and the form stays open so another attempt can
                    // be made.
                    _config.Token = null;
                    _config.Save();
                    MessageBox.Show("Location set failed: " + ex.Message);
                }


            }
            else
            {
                MessageBox.Show("You must select a location");
            }


        }

        private void locList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (locList.SelectedItem != null)
            {
                // The list index is used directly as the index into _locations.
                _locationIDX = locList.SelectedIndex;
                setLocation.Enabled = true;
            }
        }

        private void email_TextChanged(object sender, EventArgs e)
        {
            CheckCreds();
        }

        private void password_TextChanged(object sender, EventArgs e)
        {
            CheckCreds();
        }

        private void CheckCreds()
        {
            login.Enabled = (!string.IsNullOrEmpty(email.Text) && !string.IsNullOrEmpty(password.Text));
        }

        #endregion

        private void useExisting_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void password_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in the password box runs the same path as the Login button.
            if (e.KeyChar == (char)Keys.Enter)
                login_Click(null, null);
        }

        private void btnNoLogin_Click(object sender, EventArgs e)
        {
            HasNoLogin = true;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires every event handler used above; layout is suspended while
        /// they are set up.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
            this.loginBox = new System.Windows.Forms.GroupBox();
            this.login = new System.Windows.Forms.Button();
            this.password = new System.Windows.Forms.TextBox();
            this.email = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.locationBox = new System.Windows.Forms.GroupBox();
            this.setLocation = new System.Windows.Forms.Button();
            this.locList = new System.Windows.Forms.ListBox();
            this.useExisting = new System.Windows.Forms.Button();
            this.btnNoLogin = new System.Windows.Forms.Button();
            this.loginBox.SuspendLayout();
            this.locationBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // loginBox
            // 
            this.loginBox.Controls.Add(this.login);
            this.loginBox.Controls.Add(this.password);
            this.loginBox.Controls.Add(this.email);
            this.loginBox.Controls.Add(this.label2);
            this.loginBox.Controls.Add(this.label1);
            this.loginBox.Location = new System.Drawing.Point(12, 71);
            this.loginBox.Name = "loginBox";
            this.loginBox.Size = new System.Drawing.Size(285, 100);
            this.loginBox.TabIndex = 0;
            this.loginBox.TabStop = false;
            this.loginBox.Text = "Enter Login Info";
            // 
            // login
            // 
            this.login.Location = new System.Drawing.Point(201, 72);
            this.login.Name = "login";
            this.login.Size = new System.Drawing.Size(75, 23);
            this.login.TabIndex = 4;
            this.login.Text = "Login";
            this.login.UseVisualStyleBackColor = true;
            this.login.Click += new System.EventHandler(this.login_Click);
            // 
            // password
            // 
            this.password.Location = new System.Drawing.Point(65, 46);
            this.password.Name = "password";
            this.password.Size = new System.Drawing.Size(214, 20);
            this.password.TabIndex = 3;
            this.password.UseSystemPasswordChar = true;
            this.password.TextChanged += new System.EventHandler(this.password_TextChanged);
            this.password.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.password_KeyPress);
            // 
            // email
            // 
            this.email.Location = new System.Drawing.Point(64, 20);
            this.email.Name = "email";
            this.email.Size = new System.Drawing.Size(215, 20);
            this.email.TabIndex = 2;
            this.email.TextChanged += new System.EventHandler(this.email_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Password";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Email";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(291, 31);
            this.label3.TabIndex = 1;
            this.label3.Text = "Enter your credentials you use for the Scary Fast Photos application to link this" +
    " application to your account";
            // 
            // locationBox
            // 
            this.locationBox.Controls.Add(this.setLocation);
            this.locationBox.Controls.Add(this.locList);
            this.locationBox.Location = new System.Drawing.Point(12, 180);
            this.locationBox.Name = "locationBox";
            this.locationBox.Size = new System.Drawing.Size(285, 146);
            this.locationBox.TabIndex = 2;
            this.locationBox.TabStop = false;
            this.locationBox.Text = "Select Your Location";
            // 
            // setLocation
            // 
            this.setLocation.Location = new System.Drawing.Point(204, 118);
            this.setLocation.Name = "setLocation";
            this.setLocation.Size = new System.Drawing.Size(75, 23);
            this.setLocation.TabIndex = 5;
            this.setLocation.Text = "Set Location";
            this.setLocation.UseVisualStyleBackColor = true;
            this.setLocation.Click += new System.EventHandler(this.setLocation_Click);
            // 
            // locList
            // 
            this.locList.FormattingEnabled = true;
            this.locList.Location = new System.Drawing.Point(1, 17);
            this.locList.Name = "locList";
            this.locList.Size = new System.Drawing.Size(278, 95);
            this.locList.TabIndex = 0;
            this.locList.SelectedIndexChanged += new System.EventHandler(this.locList_SelectedIndexChanged);
            // 
            // useExisting
            // 
            this.useExisting.BackColor = System.Drawing.Color.LightGreen;
            this.useExisting.Location = new System.Drawing.Point(9, 332);
            this.useExisting.Name = "useExisting";
            this.useExisting.Size = new System.Drawing.Size(288, 33);
            this.useExisting.TabIndex = 7;
            this.useExisting.Text = "Use Existing Login";
            this.useExisting.UseVisualStyleBackColor = false;
            this.useExisting.Visible = false;
            this.useExisting.Click += new System.EventHandler(this.useExisting_Click);
            // 
            // btnNoLogin
            // 
            this.btnNoLogin.Location = new System.Drawing.Point(58, 40);
            this.btnNoLogin.Name = "btnNoLogin";
            this.btnNoLogin.Size = new System.Drawing.Size(192, 23);
            this.btnNoLogin.TabIndex = 8;
            this.btnNoLogin.Text = "I Don\'t Have a Login";
            this.btnNoLogin.UseVisualStyleBackColor = true;
            this.btnNoLogin.Click += new System.EventHandler(this.btnNoLogin_Click);
            // 
            // LoginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(309, 373);
            this.Controls.Add(this.btnNoLogin);
            this.Controls.Add(this.useExisting);
            this.Controls.Add(this.locationBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.loginBox);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Scary Fast Photos Login";
            this.Load += new System.EventHandler(this.LoginForm_Load);
            this.loginBox.ResumeLayout(false);
            this.loginBox.PerformLayout();
            this.locationBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
