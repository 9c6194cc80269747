/*
 * Dialog that turns pasted or typed JSON into a Document: every text change re-parses the box, and
 * OK is enabled once parsing yields a non-null object. The caller reads the Document property
 * after ShowDialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleZo.Fiscalisation.Model.Document;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Samples.FiscalServiceClientSample
{
    public class DocumentForm : Form
    {
        private Button btnOk;
        private TextBox txtDocument;
        private Button btnCopyClipBoard;
        private Button btnCancel;

        private IContainer components = null;

        public DocumentForm()
        {
            InitializeComponent();
        }

        private void btnCopyClipBoard_Click(object sender, EventArgs e)
        {
            // Assigning Text raises TextChanged, so clipboard content is parsed at once.
            txtDocument.Text = Clipboard.GetText();
        }

        private void DocumentForm_Load(object sender, EventArgs e)
        {
        
        }

        public Document Document { get; set; }

        private void txtDocument_TextChanged(object sender, EventArgs e)
        {
            // Clearing the box leaves Document and the OK button as the last parse left them.
            if (!string.IsNullOrEmpty(txtDocument.Text))
            {
                try
                {
                    Document document = JsonConvert.DeserializeObject<Document>(txtDocument.Text);
                    if (document != null)
                        btnOk.Enabled = true;

                    Document = document;
                }
                catch (Exception ex)
                {
                    // Any parse failure disables OK and clears Document, so an earlier object is
                    // not returned.
                    btnOk.Enabled = false;
                    Document = null;
                    Console.WriteLine(ex);
                }
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The JSON text "null" deserializes to null without throwing and may leave OK enabled
            // from a previous parse, so this check still matters.
            if (Document != null)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            btnOk = new Button();
            txtDocument = new TextBox();
            btnCopyClipBoard = new Button();
            btnCancel = new Button();
            SuspendLayout();

            btnOk.Location = new System.Drawing.Point(708, 406);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(78, 31);
            btnOk.TabIndex = 0;
            btnOk.Text = "OK/Send";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(btnOk_Click);

            txtDocument.Location = new Point(12, 31);
            txtDocument.Multiline = true;
            txtDocument.Name = "txtDocument";
            txtDocument.Size = new Size(773, 360);
            txtDocument.TabIndex = 1;
            txtDocument.TextChanged += new EventHandler(txtDocument_TextChanged);

            btnCopyClipBoard.Location = new System.Drawing.Point(643, 43);
            btnCopyClipBoard.Name = "btnCopyClipBoard";
            btnCopyClipBoard.Size = new Size(129, 48);
            btnCopyClipBoard.TabIndex = 2;
            btnCopyClipBoard.Text = "Copy from clipboard";
            btnCopyClipBoard.UseVisualStyleBackColor = true;
            btnCopyClipBoard.Click += new EventHandler(btnCopyClipBoard_Click);

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(624, 406);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(78, 31);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);

            AcceptButton = btnOk;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(800, 450);
            Controls.Add(btnCancel);
            Controls.Add(btnCopyClipBoard);
            Controls.Add(txtDocument);
            Controls.Add(btnOk);
            Name = "DocumentForm";
            Text = "DocumentForm";
            Load += new EventHandler(DocumentForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
