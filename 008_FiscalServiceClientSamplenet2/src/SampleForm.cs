#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.ServiceClient;

#endregion

namespace FiscalServiceClientSample.net2 {
    public class SampleForm : Form {
        #region - fields -

        private const string _fiscalClientUrl = "http://localhost:7678/api/v1/";
        private readonly FiscalServiceClient _serviceClient = new FiscalServiceClient(_fiscalClientUrl);
        private FiscalClient _fiscalClient;
        private FiscalClient _documentClient;
        private FiscalResponse _fiscalResponse;

        #endregion

        public SampleForm() {
            InitializeComponent();
        }

        #region - control events -

        private void SampleForm_Load(object sender, EventArgs e) {
            cmdReload_Click(sender, e);
        }

        private void cmbClient_SelectedIndexChanged(object sender, EventArgs e) {
            var enableControl = false;
            if (cmbClient.SelectedItem != null) {
                _fiscalClient = (FiscalClient) cmbClient.SelectedItem;
                if (_fiscalClient.StoreName != "Empty") {
                    enableControl = true;
                }
            }

            btnStartDocument.Enabled = enableControl;
            btnStoreDocument.Enabled = enableControl && _fiscalResponse != null;
            txtFiscalResponse.Enabled = enableControl;
            picQRCode.Enabled = enableControl;
        }

        private void cmdReload_Click(object sender, EventArgs e) {
            cmbClient.Items.Clear();
            cmbClient.Items.Add(new FiscalClient {StoreName = "Empty"});
            try {
                var fiscalClients = _serviceClient.GetClients();

                cmbClient.Items.AddRange(fiscalClients);
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Error {0} loading clients from service. Please use Reload Button to use again.", ex));
            }
        }

        private void btnStartDocument_Click(object sender, EventArgs e) {
            _fiscalResponse = _serviceClient.CreateDocument(_fiscalClient.UniqueClientId, DocumentType.Receipt);
            _documentClient = _fiscalClient;
            btnStoreDocument.Enabled = true;
            btnStartDocument.Enabled = false;
            txtFiscalResponse.Text = string.Empty;
            picQRCode.Image = null;
            lblPrintMessage.Text = string.Empty;
        }

        private void btnStoreDocument_Click(object sender, EventArgs e) {
            if (_fiscalResponse == null) return;

            var supportedVats = _serviceClient.GetSupportedVatDefinitions(_documentClient.UniqueClientId);

            var document = new Document(_fiscalResponse);
            document.CreateDate = DateTime.Now;
            document.BookDate = DateTime.Now;
            document.DocumentType = DocumentType.Receipt;
            document.DocumentGuid = Guid.NewGuid();
            document.DocumentId = DateTime.Now.ToString("O");
            document.IsTraining = false;
            document.UniqueClientId = _documentClient.UniqueClientId;
            document.User = new User {
                    Caption = "Verkäufer1",
                    Id = "1"
            };

            document.Positions.Add(new DocumentPositionItem {
                    ItemId = "12345",
                    ItemCaption = "Artikel 1",
                    GTIN = "EAN1367890123",
                    GrossValue = 11.9m,
                    NetValue = 10m,
                    TaxValue = 1.9m,
                    BaseGrossValue = 11.9m,
                    BaseNetValue = 10m,
                    BaseTaxValue = 1.9m,
                    VatPercent = 19m,
                    VatIdentification = 1,
                    Quantity = 1.0m,
                    QuantityUnit = new QuantityUnit {
                            Id = "STK"
                    },
                    InHouse = false,
                    BusinessTransactionType = BusinessTransactionType.Revenue
            });

            document.Payments.Add(new DocumentPayment {
                    Amount = 11.9m,
                    Caption = "Bar",
                    CurrencyIsoCode = "EUR",
                    PaymentType = PaymentType.Cash
            });

            var validationErrors = _serviceClient.ValidateDocument(document, false);
            foreach (var validationError in validationErrors) {
                if (validationError.ErrorLevel == ErrorLevel.Error) {
                    return;
                }
            }

            try {
                FiscalResponse fiscalResponse = _serviceClient.StoreDocument(document);
                txtFiscalResponse.Text = JsonConvert.SerializeObject(fiscalResponse, Formatting.Indented);
                if (!string.IsNullOrEmpty(fiscalResponse.UserMessage)) MessageBox.Show(fiscalResponse.UserMessage);
                if (!string.IsNullOrEmpty(fiscalResponse.PrintMessage)) lblPrintMessage.Text = fiscalResponse.PrintMessage;
                var qrCodeDataString = FiscalResponseGermany.QrCodeDataString(fiscalResponse);
                var qrCodeBase64 = _serviceClient.GetQrCodeBase64(qrCodeDataString, 1);
                if (!string.IsNullOrEmpty(qrCodeBase64)) {
                    Image qrCodeImage;
                    byte[] imageArray = Convert.FromBase64String(qrCodeBase64);
                    using (var ms = new MemoryStream(imageArray)) {
                        using (var src = Image.FromStream(ms)) {
                            qrCodeImage = new Bitmap(src);
                        }
                    }

                    picQRCode.Image = qrCodeImage;
                }

                _fiscalResponse = null;
                btnStoreDocument.Enabled = false;
                btnStartDocument.Enabled = true;
            }
            catch (Exception ex) {
                MessageBox.Show(string.Format("Error {0} storing document to service. Please try again.", ex));
            }
        }

        #endregion

        #region - application -

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private Label lblClient;
        private ComboBox cmbClient;
        private Button cmdReload;
        private Button btnStartDocument;
        private Button btnStoreDocument;
        private TextBox txtFiscalResponse;
        private PictureBox picQRCode;

        private IContainer components = null;

        private void InitializeComponent() {
            this.lblClient = new Label();
            this.cmbClient = new ComboBox();
            this.cmdReload = new Button();
            this.btnStartDocument = new Button();
            this.btnStoreDocument = new Button();
            this.txtFiscalResponse = new TextBox();
            this.picQRCode = new PictureBox();
            this.lblInformation = new Label();
            this.lblPrintMessage = new Label();
            ((ISupportInitialize) (this.picQRCode)).BeginInit();
            this.SuspendLayout();
            // 
            // lblClient
            // 
            this.lblClient.AutoSize = true;
            this.lblClient.Location = new Point(21, 19);
            this.lblClient.Name = "lblClient";
            this.lblClient.Size = new Size(67, 25);
            this.lblClient.TabIndex = 0;
            this.lblClient.Text = "Client";
            // 
            // cmbClient
            // 
            this.cmbClient.FormattingEnabled = true;
            this.cmbClient.Location = new Point(104, 19);
            this.cmbClient.Name = "cmbClient";
            this.cmbClient.Size = new Size(552, 33);
            this.cmbClient.TabIndex = 1;
            this.cmbClient.SelectedIndexChanged += this.cmbClient_SelectedIndexChanged;
            // 
            // cmdReload
            // 
            this.cmdReload.Location = new Point(662, 19);
            this.cmdReload.Name = "cmdReload";
            this.cmdReload.Size = new Size(109, 42);
            this.cmdReload.TabIndex = 2;
            this.cmdReload.Text = "Reload";
            this.cmdReload.UseVisualStyleBackColor = true;
            this.cmdReload.Click += this.cmdReload_Click;
            // 
            // btnStartDocument
            // 
            this.btnStartDocument.Enabled = false;
            this.btnStartDocument.Location = new Point(26, 83);
            this.btnStartDocument.Name = "btnStartDocument";
            this.btnStartDocument.Size = new Size(188, 64);
            this.btnStartDocument.TabIndex = 3;
            this.btnStartDocument.Text = "Start document";
            this.btnStartDocument.UseVisualStyleBackColor = true;
            this.btnStartDocument.Click += this.btnStartDocument_Click;
            // 
            // btnStoreDocument
            // 
            this.btnStoreDocument.Enabled = false;
            this.btnStoreDocument.Location = new Point(236, 83);
            this.btnStoreDocument.Name = "btnStoreDocument";
            this.btnStoreDocument.Size = new Size(188, 64);
            this.btnStoreDocument.TabIndex = 4;
            this.btnStoreDocument.Text = "Store Document";
            this.btnStoreDocument.UseVisualStyleBackColor = true;
            this.btnStoreDocument.Click += this.btnStoreDocument_Click;
            // 
            // txtFiscalResponse
            // 
            this.txtFiscalResponse.Anchor = ((AnchorStyles) ((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtFiscalResponse.Enabled = false;
            this.txtFiscalResponse.Location = new Point(26, 179);
            this.txtFiscalResponse.Multiline = true;
            this.txtFiscalResponse.Name = "txtFiscalResponse";
            this.txtFiscalResponse.ReadOnly = true;
            this.txtFiscalResponse.Size = new Size(527, 313);
            this.txtFiscalResponse.TabIndex = 5;
            // 
            // picQRCode
            // 
            this.picQRCode.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Right)));
            this.picQRCode.Enabled = false;
            this.picQRCode.Location = new Point(566, 179);
            this.picQRCode.Name = "picQRCode";
            this.picQRCode.Size = new Size(222, 208);
            this.picQRCode.TabIndex = 6;
            this.picQRCode.TabStop = false;
            // 
            // lblInformation
            // 
            this.lblInformation.Location = new Point(451, 87);
            this.lblInformation.Name = "lblInformation";
            this.lblInformation.Size = new Size(319, 73);
            this.lblInformation.TabIndex = 7;
            this.lblInformation.Text = "This sample just shows simple document flow for receipt document.";
            // 
            // lblPrintMessage
            // 
            this.lblPrintMessage.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.lblPrintMessage.AutoSize = true;
            this.lblPrintMessage.Location = new Point(30, 503);
            this.lblPrintMessage.Name = "lblPrintMessage";
            this.lblPrintMessage.Size = new Size(0, 25);
            this.lblPrintMessage.TabIndex = 8;
            // 
            // SampleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 538);
            this.Controls.Add(this.lblPrintMessage);
            this.Controls.Add(this.lblInformation);
            this.Controls.Add(this.picQRCode);
            this.Controls.Add(this.txtFiscalResponse);
            this.Controls.Add(this.btnStoreDocument);
            this.Controls.Add(this.btnStartDocument);
            this.Controls.Add(this.cmdReload);
            this.Controls.Add(this.cmbClient);
            this.Controls.Add(this.lblClient);
            this.Name = "SampleForm";
            this.Text = "SampleForm FiscalClient .net Framework 2.0";
            this.Load += new System.EventHandler(this.SampleForm_Load);
            ((System.ComponentModel.ISupportInitialize) (this.picQRCode)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label lblInformation;
        private Label lblPrintMessage;
    }
}
