/*
 * Gives callers one shared set of icon lists. The first ResourcesHolder to be constructed creates
 * the single RiskResources control, and every later holder reuses it, so the properties of all
 * holders return the same ImageList instances.
 */
namespace RiskSolver.SimModel
{
    using System.Windows.Forms;

    internal class ResourcesHolder
    {
        /// <summary>
        /// This field is static, so one RiskResources serves every holder, and nothing in this
        /// class disposes it.
        /// </summary>
        private static RiskResources _Resources;

        public ResourcesHolder()
        {
            if (_Resources == null)
            {
                _Resources = new RiskResources();
            }
        }

        public ImageList ImgListStatistics
        {
            get { return _Resources.imgListStatistics; }
        }

        public ImageList ImgListCorrelations
        {
            get { return _Resources.imgListCorrelations; }
        }

        public ImageList ImgListFunctions
        {
            get { return _Resources.imgListFunctions; }
        }

        public ImageList ImgListVariables
        {
            get { return _Resources.imgListVariables; }
        }

        public ImageList ImgListNavigation
        {
            get { return _Resources.imgListNavigation; }
        }

        /// <summary>
        /// Returns the trial list, which holds Trials at index 0 and Roots at index 1.
        /// ImgListTrilasGrey returns the grey list in the same order.
        /// </summary>
        public ImageList ImgListTrilas
        {
            get { return _Resources.imgListTrials; }
        }

        public ImageList ImgListNavigationGrey
        {
            get { return _Resources.imgListNavigationGrey; }
        }

        public ImageList ImgListTrilasGrey
        {
            get { return _Resources.imgListTrialsGrey; }
        }

        public ImageList ImgListVarFcn
        {
            get { return _Resources.imgListVarFcn; }
        }

        public ImageList ImgSenValues
        {
            get { return _Resources.imgSenValues; }
        }

        public ImageList ImgSenParams
        {
            get { return _Resources.imgSenParams; }
        }
    }
}
