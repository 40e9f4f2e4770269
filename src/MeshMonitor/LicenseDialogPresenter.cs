using System;
using System.Windows;
using Garlatix.Landerex.ServiceController;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// ライセンス情報ダイアログ表示クラス
    /// </summary>
    public class LicenseDialogPresenter
    {
        /// <summary>
        /// The licence is asked for each time, so the dialog shows the service's current answer.
        /// When the service cannot answer (null), the fields stay empty.
        /// </summary>
        public void ShowDialog(Window owner)
        {
            var viewModel = new LicenseDialogModel();
            LicenseInfo license = DataManager.Instance.GetLicense();
            if (license != null)
            {
                viewModel.UserName = license.UserName;
                viewModel.CompanyName = license.CompanyName;
                viewModel.Address = license.Address;
                viewModel.LicenseKey = license.LicenseKey;
                viewModel.DateText = GetDateText(license);
            }

            var dialog = new LicenseDialog(viewModel);
            dialog.Owner = owner;
            dialog.ShowDialog();
        }

        /// <summary>
        /// A free licence has no term and no date means no expiry; an invalid or past date is
        /// shown as expired, any other date as itself.
        /// </summary>
        private static string GetDateText(LicenseInfo license)
        {
            if (license.IsFree)
            {
                return Properties.Resources.License_Free;
            }
            if (!license.ExpiryDate.HasValue)
            {
                return Properties.Resources.License_Indefinite;
            }
            if (!license.IsValid || license.ExpiryDate.Value < DateTime.Now)
            {
                return Properties.Resources.License_Expried;
            }
            return license.ExpiryDate.Value.ToShortDateString();
        }
    }
}
