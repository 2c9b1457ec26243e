/*
 * Shows a window with a MEEL.MathControl formula editor, set up with function groups, pens, fonts
 * and layout. Its Save button renders the editor's content over a white background and writes the
 * image to a file the user picks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sample1
{
    public class Form1 : Form
    {
        public Form1()
        {
            this.InitializeComponent();
        }

        private void button1_Click(System.Object sender, System.EventArgs e)
        {
            // The image is rendered before the dialog opens, so it is created and disposed even
            // when the user cancels.
            using (Image SaveImage = mathControl1.SaveToImage(Color.White))
            using (SaveFileDialog SFD = new SaveFileDialog())
            {
                if (SFD.ShowDialog() == DialogResult.OK)
                {
                    SaveImage.Save(SFD.FileName);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            MEEL.MetaData.BaseMathFunctions baseMathFunctions1 = new MEEL.MetaData.BaseMathFunctions();
            MEEL.MetaData.Trigonometry trigonometry1 = new MEEL.MetaData.Trigonometry();
            MEEL.MetaData.Integrals integrals1 = new MEEL.MetaData.Integrals();
            MEEL.MetaData.Exponential exponential1 = new MEEL.MetaData.Exponential();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.mathControl1 = new MEEL.MathControl();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // MathControl1
            //
            this.mathControl1.BackColor = System.Drawing.SystemColors.Window;
            baseMathFunctions1.Diff.ImageIndex = 3;
            baseMathFunctions1.Diff.Name = "diff";
            baseMathFunctions1.Diff.ShowInPalette = true;
            baseMathFunctions1.Div.ImageIndex = 5;
            baseMathFunctions1.Div.Name = "div";
            baseMathFunctions1.Div.ShowInPalette = true;
            baseMathFunctions1.Fact.ImageIndex = 10;
            baseMathFunctions1.Fact.Name = "factorial";
            baseMathFunctions1.Fact.ShowInPalette = true;
            baseMathFunctions1.ImageIndex = 7;
            baseMathFunctions1.Max.ImageIndex = 8;
            baseMathFunctions1.Max.Name = "max";
            baseMathFunctions1.Max.ShowInPalette = true;
            baseMathFunctions1.Min.ImageIndex = 9;
            baseMathFunctions1.Min.Name = "min";
            baseMathFunctions1.Min.ShowInPalette = true;
            baseMathFunctions1.Mod.ImageIndex = 11;
            baseMathFunctions1.Mod.Name = "mod";
            baseMathFunctions1.Mod.ShowInPalette = true;
            baseMathFunctions1.Mult.ImageIndex = 4;
            baseMathFunctions1.Mult.Name = "mult";
            baseMathFunctions1.Mult.ShowInPalette = true;
            baseMathFunctions1.Pow.ImageIndex = 6;
            baseMathFunctions1.Pow.Name = "pow";
            baseMathFunctions1.Pow.ShowInPalette = true;
            baseMathFunctions1.Sqrt.ImageIndex = 7;
            baseMathFunctions1.Sqrt.Name = "sqrt";
            baseMathFunctions1.Sqrt.ShowInPalette = true;
            baseMathFunctions1.Summ.ImageIndex = 2;
            baseMathFunctions1.Summ.Name = "summ";
            baseMathFunctions1.Summ.ShowInPalette = true;
            trigonometry1.Cos.ImageIndex = 13;
            trigonometry1.Cos.Name = "cos";
            trigonometry1.Cos.ShowInPalette = true;
            trigonometry1.Ctg.ImageIndex = 15;
            trigonometry1.Ctg.Name = "ctg";
            trigonometry1.Ctg.ShowInPalette = true;
            trigonometry1.ImageIndex = 12;
            trigonometry1.Sin.ImageIndex = 12;
            trigonometry1.Sin.Name = "sin";
            trigonometry1.Sin.ShowInPalette = true;
            trigonometry1.Tg.ImageIndex = 14;
            trigonometry1.Tg.Name = "tg";
            trigonometry1.Tg.ShowInPalette = true;
            integrals1.ImageIndex = 16;
            integrals1.IndefiniteIntegral.ImageIndex = 17;
            integrals1.IndefiniteIntegral.Name = "indefiniteIntegral";
            integrals1.IndefiniteIntegral.ShowInPalette = true;
            integrals1.Integral.ImageIndex = 16;
            integrals1.Integral.Name = "integral";
            integrals1.Integral.ShowInPalette = true;
            exponential1.Exp.ImageIndex = 18;
            exponential1.Exp.Name = "exp";
            exponential1.Exp.ShowInPalette = true;
            exponential1.ImageIndex = 18;
            exponential1.Ln.ImageIndex = 19;
            exponential1.Ln.Name = "ln";
            exponential1.Ln.ShowInPalette = true;
            exponential1.Log.ImageIndex = 20;
            exponential1.Log.Name = "log";
            exponential1.Log.ShowInPalette = true;
            this.mathControl1.ContentMetadata.FunctionDictionary.AddRange(new MEEL.MathTree.MetaData.IFunctionCollection[] { baseMathFunctions1, trigonometry1, integrals1, exponential1
            });
            new MEEL.MathTree.MetaData.TypeCollection().Add((MEEL.MathTree.MathType)resources.GetObject("resource.TypeCollection"));
            this.mathControl1.ContentDrawOptions.BoundCursorPen.Color = System.Drawing.Color.Salmon;
            this.mathControl1.ContentDrawOptions.BoundCursorPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.mathControl1.ContentDrawOptions.CursorPen.Color = System.Drawing.Color.Blue;
            this.mathControl1.ContentDrawOptions.CursorPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.mathControl1.ContentDrawOptions.CursorPen2.Color = System.Drawing.Color.Green;
            this.mathControl1.ContentDrawOptions.CursorPen2.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.mathControl1.ContentDrawOptions.DragCursorBound.Color = System.Drawing.Color.LightGray;
            this.mathControl1.ContentDrawOptions.DragCursorBound.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.mathControl1.ContentDrawOptions.DragCursorPen.Color = System.Drawing.Color.Gray;
            this.mathControl1.ContentDrawOptions.DragCursorPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            this.mathControl1.ContentDrawOptions.FormulaBrush.Color1 = System.Drawing.Color.Black;
            this.mathControl1.ContentDrawOptions.FormulaBrush.Color2 = System.Drawing.Color.Black;
            this.mathControl1.ContentDrawOptions.FormulaBrushSelected.Color1 = System.Drawing.Color.White;
            this.mathControl1.ContentDrawOptions.FormulaBrushSelected.Color2 = System.Drawing.Color.White;
            this.mathControl1.ContentDrawOptions.NullTextBrush.Color1 = System.Drawing.Color.Gray;
            this.mathControl1.ContentDrawOptions.NullTextBrush.Color2 = System.Drawing.Color.Gray;
            this.mathControl1.ContentDrawOptions.NullTextFont = new System.Drawing.Font("Microsoft Sans Serif", 17f, System.Drawing.FontStyle.Italic);
            this.mathControl1.ContentDrawOptions.SelectedBrush.Color1 = System.Drawing.Color.LightBlue;
            this.mathControl1.ContentDrawOptions.SelectedBrush.Color2 = System.Drawing.Color.LightBlue;
            this.mathControl1.ContentDrawOptions.TextFont = new System.Drawing.Font("Times New Roman", 17f, System.Drawing.FontStyle.Italic);
            this.mathControl1.Expression = null;
            this.mathControl1.LayoutOptions.Layout = MEEL.LayoutOptions.VerticalLayout.Classic;
            this.mathControl1.LayoutOptions.LeftIndent = 20;
            this.mathControl1.LayoutOptions.LineSpacing = 20;
            this.mathControl1.Location = new System.Drawing.Point(14, 14);
            this.mathControl1.Margin = new System.Windows.Forms.Padding(5);
            this.mathControl1.Name = "mathControl1";
            this.mathControl1.Palette.BackgroundBrush.Color1 = System.Drawing.Color.WhiteSmoke;
            this.mathControl1.Palette.BackgroundBrush.Color2 = System.Drawing.Color.White;
            this.mathControl1.Palette.BorderBrush.Color1 = System.Drawing.Color.White;
            this.mathControl1.Palette.BorderBrush.Color2 = System.Drawing.Color.WhiteSmoke;
            this.mathControl1.Size = new System.Drawing.Size(555, 395);
            this.mathControl1.TabIndex = 0;
            //
            // button1
            //
            this.button1.Location = new System.Drawing.Point(496, 417);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Save";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            //
            // Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 452);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.mathControl1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);
        }

        private MEEL.MathControl mathControl1;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
