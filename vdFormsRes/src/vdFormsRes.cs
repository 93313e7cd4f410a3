/*
 * Two Spanish-language dialogs that subclass VectorDraw Professional's pen-assignment and
 * print-manager forms. Neither creates controls: each constructor's InitializeComponent resizes,
 * moves and retitles controls inherited from the base form and hooks a Load handler. That handler
 * sets the same captions again when the form loads. Dispose releases the local component container
 * before handing off to the base.
 */
namespace vdFormsRes
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	using System.ComponentModel;
	
	/// <summary>
	/// frmPenAsigment Form
	/// </summary>
	public class frmPenAsigment:VectorDraw.Professional.Dialogs.frmPenAsigment
	{
		/// <summary>
		/// Disposed in Dispose only when it is not null.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		public frmPenAsigment()
		{
			// The base constructor runs first, so the inherited controls this method edits already
			// exist.
			InitializeComponent();
		}
		
		/// <summary>
		/// Reapplies the captions at load, overwriting any text changed between construction and
		/// display.
		/// </summary>
		private void frmPenAsigment_Load(object sender, System.EventArgs e)
		{
			this.Text="Asignación de plumillas";
			this.label1.Text="Color:";
			this.label2.Text="Grosor";
			this.label3.Text="Índice de color / grosor en mm";
			this.label4.Text=" mm";
			this.butOk.Text="Correcto";
			this.butCancel.Text="Cancelar";
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Inherited controls are only adjusted here. The BeginInit/EndInit and
		/// Suspend/ResumeLayout pairs keep layout from recalculating after each size or location
		/// change, so it runs once at the end.
		/// </summary>
		private void InitializeComponent() {
			((System.ComponentModel.ISupportInitialize)(this.picColor)).BeginInit();
			this.SuspendLayout();
			// 
			// butCancel
			// 
			this.butCancel.Text = "Cancelar";
			// 
			// butOk
			// 
			this.butOk.Text = "Correcto";
			// 
			// label2
			// 
			this.label2.Size = new System.Drawing.Size(52, 17);
			this.label2.Text = "Grosor";
			// 
			// textWidth
			// 
			this.textWidth.Location = new System.Drawing.Point(186, 59);
			// 
			// label3
			// 
			this.label3.Size = new System.Drawing.Size(151, 13);
			this.label3.Text = "Índice de color / grosor en mm";
			// 
			// frmPenAsigment
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(296, 178);
			this.Name = "frmPenAsigment";
			this.Text = "Asignación de plumillas";
			this.Load += new System.EventHandler(this.frmPenAsigment_Load);
			((System.ComponentModel.ISupportInitialize)(this.picColor)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
	
	/// <summary>
	/// frmPrintManager Form
	/// </summary>
	public class frmPrintManager:VectorDraw.Professional.Dialogs.frmPrintManager
	{
		private System.ComponentModel.IContainer components;
		
		public frmPrintManager()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Resets every caption given in InitializeComponent, plus radiomm, which that method only
		/// resizes.
		/// </summary>
		private void frmPrintManager_Load(object sender, System.EventArgs e)
		{
			
			this.Text="Administración de Impresión";
			this.groupBox3.Text="Límites de la Impresión";
			this.radiomm.Text="mm";
			this.radioinches.Text="pulgadas";
			this.label3.Text="Arriba:";
			this.label5.Text="Abajo:";
			this.label4.Text="Izquierda:";
			this.label6.Text="Derecha:";
			this.butUpsideDown.Text="Al revés";
			this.button1.Text="Centrar en el papel";
			this.labelCopies.Text="Copias :";
			this.groupBox2.Text="Orientación";
			this.radioPortrait.Text="Vertical";
			this.radioLand.Text="Horizontal";
			groupBox5.Text="Papel";
			this.checkCustom.Text="Otro";
			this.groupBox4.Text="Opciones de previsualización";
			this.radioPreview.Text="Parcial";
			this.radioPreview1.Text="Completa";
			this.butSelPrinter.Text="Seleccionar impresora";
			this.butExit.Text="Salir";
			this.butPrint.Text="Impresión";
			this.butUpdate.Text="Actualizar previsualización";
			this.groupScale.Text="Escala";
			this.label1.Text="Unidades de impresión:";
			this.label2.Text="Unidades de diseño:";
			this.checkFit.Text="Escala de ajuste";
			this.checkBnW.Text="Blanco y negro";
			this.checkAsBitmap.Text="como imagen";
			this.groupBox1.Text="Opciones de visualización";
			this.checkGrayScale.Text="En grises";
			this.groupPrintArea.Text="Zona de impresión";
			this.radioExtends.Text="Límites del diseño";
			this.radioWindow.Text="Ventana";
			this.butPick.Text="Selección";
			this.butPen.Text="Asignación de plumillas";
			this.chkIgnoreGradientBG.Text="Ignorar color de fondo del gradiente";
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Each group box suspends layout before its children change and resumes in the same order
		/// at the end.
		/// </summary>
		private void InitializeComponent() {
			((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
			this.groupPrintArea.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupScale.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.textCopies)).BeginInit();
			this.SuspendLayout();
			// 
			// butExit
			// 
			this.butExit.Text = "Salir";
			// 
			// groupPrintArea
			// 
			this.groupPrintArea.Text = "Zona de impresión";
			// 
			// radioWindow
			// 
			this.radioWindow.Location = new System.Drawing.Point(6, 33);
			this.radioWindow.Size = new System.Drawing.Size(76, 17);
			this.radioWindow.Text = "Ventana";
			// 
			// radioExtends
			// 
			this.radioExtends.Location = new System.Drawing.Point(6, 14);
			this.radioExtends.Size = new System.Drawing.Size(93, 17);
			this.radioExtends.Text = "Límites del diseño";
			// 
			// butPick
			// 
			this.butPick.Location = new System.Drawing.Point(134, 16);
			this.butPick.Text = "Selección";
			// 
			// groupBox1
			// 
			this.groupBox1.Text = "Opciones de visualización";
			// 
			// checkBnW
			// 
			this.checkBnW.Location = new System.Drawing.Point(2, 17);
			this.checkBnW.Size = new System.Drawing.Size(97, 17);
			this.checkBnW.Text = "Blanco y negro";
			// 
			// butPen
			// 
			this.butPen.Location = new System.Drawing.Point(91, 13);
			this.butPen.Size = new System.Drawing.Size(139, 23);
			this.butPen.Text = "Asignación de plumillas";
			// 
			// groupScale
			// 
			this.groupScale.Text = "Escala";
			// 
			// textDunits
			// 
			this.textDunits.Location = new System.Drawing.Point(106, 39);
			this.textDunits.Size = new System.Drawing.Size(80, 20);
			// 
			// textPunits
			// 
			this.textPunits.Location = new System.Drawing.Point(106, 13);
			this.textPunits.Size = new System.Drawing.Size(80, 20);
			// 
			// checkFit
			// 
			this.checkFit.Size = new System.Drawing.Size(127, 17);
			this.checkFit.Text = "Escala de ajuste";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(6, 42);
			this.label2.Size = new System.Drawing.Size(104, 13);
			this.label2.Text = "Unidades de diseño:";
			// 
			// label1
			// 
			this.label1.Size = new System.Drawing.Size(117, 13);
			this.label1.Text = "Unidades de impresión:";
			// 
			// groupBox2
			// 
			this.groupBox2.Text = "Orientación";
			// 
			// radioLand
			// 
			this.radioLand.Size = new System.Drawing.Size(74, 17);
			this.radioLand.Text = "Horizontal";
			// 
			// radioPortrait
			// 
			this.radioPortrait.Size = new System.Drawing.Size(63, 17);
			this.radioPortrait.Text = "Vertical";
			// 
			// groupBox3
			// 
			this.groupBox3.Text = "Límites de la Impresión";
			// 
			// radioinches
			// 
			this.radioinches.Size = new System.Drawing.Size(59, 17);
			this.radioinches.Text = "pulgadas";
			// 
			// radiomm
			// 
			this.radiomm.Size = new System.Drawing.Size(37, 17);
			// 
			// textMarTop
			// 
			this.textMarTop.Location = new System.Drawing.Point(75, 42);
			this.textMarTop.Size = new System.Drawing.Size(50, 20);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(17, 43);
			this.label3.Size = new System.Drawing.Size(50, 17);
			this.label3.Text = "Arriba:";
			// 
			// label4
			// 
			this.label4.Size = new System.Drawing.Size(70, 17);
			this.label4.Text = "Izquierda:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(130, 43);
			this.label5.Size = new System.Drawing.Size(48, 17);
			this.label5.Text = "Abajo:";
			// 
			// textMarLeft
			// 
			this.textMarLeft.Location = new System.Drawing.Point(75, 79);
			this.textMarLeft.Size = new System.Drawing.Size(50, 20);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(131, 79);
			this.label6.Size = new System.Drawing.Size(66, 17);
			this.label6.Text = "Derecha:";
			// 
			// butPrint
			// 
			this.butPrint.Location = new System.Drawing.Point(329, 579);
			this.butPrint.Size = new System.Drawing.Size(68, 25);
			this.butPrint.Text = "Impresión";
			// 
			// butSelPrinter
			// 
			this.butSelPrinter.Location = new System.Drawing.Point(403, 578);
			this.butSelPrinter.Size = new System.Drawing.Size(120, 25);
			this.butSelPrinter.Text = "Seleccionar impresora";
			// 
			// butUpdate
			// 
			this.butUpdate.Location = new System.Drawing.Point(180, 578);
			this.butUpdate.Size = new System.Drawing.Size(141, 25);
			this.butUpdate.Text = "Actualizar previsualización";
			// 
			// checkAsBitmap
			// 
			this.checkAsBitmap.Location = new System.Drawing.Point(141, 37);
			this.checkAsBitmap.Size = new System.Drawing.Size(89, 17);
			this.checkAsBitmap.Text = "como imagen";
			// 
			// radioPreview
			// 
			this.radioPreview.Size = new System.Drawing.Size(57, 17);
			this.radioPreview.Text = "Parcial";
			// 
			// radioPreview1
			// 
			this.radioPreview1.Location = new System.Drawing.Point(87, 13);
			this.radioPreview1.Size = new System.Drawing.Size(69, 17);
			this.radioPreview1.Text = "Completa";
			// 
			// groupBox4
			// 
			this.groupBox4.Size = new System.Drawing.Size(160, 33);
			this.groupBox4.Text = "Opciones de previsualización";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(113, 105);
			this.button1.Size = new System.Drawing.Size(113, 23);
			this.button1.Text = "Centrar en el papel";
			// 
			// groupBox5
			// 
			this.groupBox5.Text = "Papel";
			// 
			// checkCustom
			// 
			this.checkCustom.Size = new System.Drawing.Size(49, 17);
			this.checkCustom.Text = "Otro";
			// 
			// butUpsideDown
			// 
			this.butUpsideDown.Text = "Al revés";
			// 
			// labelCopies
			// 
			this.labelCopies.Location = new System.Drawing.Point(379, 199);
			this.labelCopies.Size = new System.Drawing.Size(45, 13);
			this.labelCopies.Text = "Copias :";
			// 
			// checkGrayScale
			// 
			this.checkGrayScale.Location = new System.Drawing.Point(2, 37);
			this.checkGrayScale.Size = new System.Drawing.Size(69, 17);
			this.checkGrayScale.Text = "En grises";
			// 
			// chkIgnoreGradientBG
			// 
			this.chkIgnoreGradientBG.Location = new System.Drawing.Point(6, 61);
			this.chkIgnoreGradientBG.Size = new System.Drawing.Size(194, 17);
			this.chkIgnoreGradientBG.Text = "Ignorar color de fondo del gradiente";
			// 
			// frmPrintManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(605, 610);
			this.Name = "frmPrintManager";
			this.Text = "Administración de Impresión";
			this.Load += new System.EventHandler(this.frmPrintManager_Load);
			((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
			this.groupPrintArea.ResumeLayout(false);
			this.groupPrintArea.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupScale.ResumeLayout(false);
			this.groupScale.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.textCopies)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
