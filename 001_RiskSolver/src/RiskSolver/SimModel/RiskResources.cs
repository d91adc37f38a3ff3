/*
 * Keeps the add-in's tree-view and navigation icons in a hidden user control. Its designer code
 * loads each ImageList from embedded resources and draws magenta as transparent. Callers reach the
 * lists through the public fields, and the Nav constants index the navigation lists.
 */
namespace RiskSolver.SimModel
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Summary description for RiskResources.
    /// </summary>
    internal class RiskResources : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The Nav constants follow the key order that InitializeComponent sets for both navigation
        /// lists: First is 0, Prev 1, Next 2 and Last 3. The Mean image at index 4 has no constant.
        /// </summary>
        public const int NavFirst = 0;
        public const int NavPrev = 1;
        public const int NavNext = 2;
        public const int NavLast = 3;

        public System.Windows.Forms.ImageList imgListVariables;
        public System.Windows.Forms.ImageList imgListStatistics;
        public System.Windows.Forms.ImageList imgListCorrelations;
        public System.Windows.Forms.ImageList imgListFunctions;
        public System.Windows.Forms.ImageList imgListNavigation;
        public System.Windows.Forms.ImageList imgListTrials;
        public System.Windows.Forms.ImageList imgListNavigationGrey;
        public System.Windows.Forms.ImageList imgListTrialsGrey;
        public System.Windows.Forms.ImageList imgListVarFcn;
        public System.Windows.Forms.ImageList imgSenValues;
        public System.Windows.Forms.ImageList imgSenParams;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public RiskResources()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Every ImageList is created with components as its container, so disposing components
            // here also disposes all eleven lists.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RiskResources));
            this.imgListVariables = new System.Windows.Forms.ImageList(this.components);
            this.imgListStatistics = new System.Windows.Forms.ImageList(this.components);
            this.imgListCorrelations = new System.Windows.Forms.ImageList(this.components);
            this.imgListFunctions = new System.Windows.Forms.ImageList(this.components);
            this.imgListNavigation = new System.Windows.Forms.ImageList(this.components);
            this.imgListTrials = new System.Windows.Forms.ImageList(this.components);
            this.imgListNavigationGrey = new System.Windows.Forms.ImageList(this.components);
            this.imgListTrialsGrey = new System.Windows.Forms.ImageList(this.components);
            this.imgListVarFcn = new System.Windows.Forms.ImageList(this.components);
            this.imgSenValues = new System.Windows.Forms.ImageList(this.components);
            this.imgSenParams = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imgListVariables
            // 
            this.imgListVariables.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListVariables.ImageStream")));
            this.imgListVariables.TransparentColor = System.Drawing.Color.Magenta;
            this.imgListVariables.Images.SetKeyName(0, "Workbook.bmp");
            this.imgListVariables.Images.SetKeyName(1, "Worksheet.bmp");
            this.imgListVariables.Images.SetKeyName(2, "Range.bmp");
            this.imgListVariables.Images.SetKeyName(3, "Distribution.bmp");
            // 
            // imgListStatistics
            // 
            this.imgListStatistics.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListStatistics.ImageStream")));
            this.imgListStatistics.TransparentColor = System.Drawing.Color.Magenta;
            this.imgListStatistics.Images.SetKeyName(0, "Workbook.bmp");
            this.imgListStatistics.Images.SetKeyName(1, "Worksheet.bmp");
            this.imgListStatistics.Images.SetKeyName(2, "Statistic.bmp");
            this.imgListStatistics.Images.SetKeyName(3, "Output.bmp");
            this.imgListStatistics.Images.SetKeyName(4, "StatParam.bmp");
            this.imgListStatistics.Images.SetKeyName(5, "Range.bmp");
            // 
            // imgListCorrelations
            // 
            this.imgListCorrelations.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListCorrelations.ImageStream")));
            this.imgListCorrelations.TransparentColor = System.Drawing.Color.Magenta;
            this.imgListCorrelations.Images.SetKeyName(0, "Workbook.bmp");
            this.imgListCorrelations.Images.SetKeyName(1, "Worksheet.bmp");
            this.imgListCorrelations.Images.SetKeyName(2, "Correlation.bmp");
            this.imgListCorrelations.Images.SetKeyName(3, "Distribution.bmp");
            this.imgListCorrelations.Images.SetKeyName(4, "Range.bmp");
            // 
            // imgListFunctions
            // 
            this.imgListFunctions.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListFunctions.ImageStream")));
            this.imgListFunctions.TransparentColor = System.Drawing.Color.Magenta;
            this.imgListFunctions.Images.SetKeyName(0, "Workbook.bmp");
            this.imgListFunctions.Images.SetKeyName(1, "Worksheet.bmp");
            this.imgListFunctions.Images.SetKeyName(2, "Range.bmp");
            this.imgListFunctions.Images.SetKeyName(3, "Output.bmp");
            // 
            // imgListNavigation
            // 
            this.imgListNavigation.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListNavigation.ImageStream")));
            this.imgListNavigation.TransparentColor = System.Drawing.Color.Magenta;
            this.imgListNavigation.Images.SetKeyName(0, "First.bmp");
            this.imgListNavigation.Images.SetKeyName(1, "Prev.bmp");
            this.imgListNavigation.Images.SetKeyName(2, "Next.bmp");
            this.imgListNavigation.Images.SetKeyName(3, "Last.bmp");
            this.imgListNavigation.Images.SetKeyName(4, "Mean.bmp");
            // 
            // imgListTrials
            // 
            this.imgListTrials.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListTrials.ImageStream")));
            this.imgListTrials.TransparentColor = System.Drawing.Color.Magenta;
            this.imgListTrials.Images.SetKeyName(0, "Trials.bmp");
            this.imgListTrials.Images.SetKeyName(1, "Roots.bmp");
            // 
            // imgListNavigationGrey
            // 
            this.imgListNavigationGrey.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListNavigationGrey.ImageStream")));
            this.imgListNavigationGrey.TransparentColor = System.Drawing.Color.Magenta;
            this.imgListNavigationGrey.Images.SetKeyName(0, "First.bmp");
            this.imgListNavigationGrey.Images.SetKeyName(1, "Prev.bmp");
            this.imgListNavigationGrey.Images.SetKeyName(2, "Next.bmp");
            this.imgListNavigationGrey.Images.SetKeyName(3, "Last.bmp");
            this.imgListNavigationGrey.Images.SetKeyName(4, "Mean.bmp");
            // 
            // imgListTrialsGrey
            // 
            this.imgListTrialsGrey.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListTrialsGrey.ImageStream")));
            this.imgListTrialsGrey.TransparentColor = System.Drawing.Color.Magenta;
            this.imgListTrialsGrey.Images.SetKeyName(0, "Trials.bmp");
            this.imgListTrialsGrey.Images.SetKeyName(1, "Roots.bmp");
            // 
            // imgListVarFcn
            // 
            this.imgListVarFcn.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListVarFcn.ImageStream")));
            this.imgListVarFcn.TransparentColor = System.Drawing.Color.Magenta;
            this.imgListVarFcn.Images.SetKeyName(0, "Distribution.bmp");
            this.imgListVarFcn.Images.SetKeyName(1, "Output.bmp");
            this.imgListVarFcn.Images.SetKeyName(2, "VarOpen.bmp");
            this.imgListVarFcn.Images.SetKeyName(3, "FcnOpen.bmp");
            // 
            // imgSenValues
            // 
            this.imgSenValues.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgSenValues.ImageStream")));
            this.imgSenValues.TransparentColor = System.Drawing.Color.Magenta;
            this.imgSenValues.Images.SetKeyName(0, "Workbook.bmp");
            this.imgSenValues.Images.SetKeyName(1, "Worksheet.bmp");
            this.imgSenValues.Images.SetKeyName(2, "Range.bmp");
            this.imgSenValues.Images.SetKeyName(3, "Output.bmp");
            this.imgSenValues.Images.SetKeyName(4, "SenValues.bmp");
            // 
            // imgSenParams
            // 
            this.imgSenParams.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgSenParams.ImageStream")));
            this.imgSenParams.TransparentColor = System.Drawing.Color.Magenta;
            this.imgSenParams.Images.SetKeyName(0, "Workbook.bmp");
            this.imgSenParams.Images.SetKeyName(1, "Worksheet.bmp");
            this.imgSenParams.Images.SetKeyName(2, "Range.bmp");
            this.imgSenParams.Images.SetKeyName(3, "Output.bmp");
            this.imgSenParams.Images.SetKeyName(4, "SenParams.bmp");
            // 
            // RiskResources
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RiskResources";
            this.Size = new System.Drawing.Size(150, 45);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
