namespace Garderio.PrinterSDK
{
    /// <summary>
    /// Represents the functions that allow the management of the printer output control using the printer password.
    /// </summary>
    public class Password : PrinterBase
    {
        /// <summary>
        /// Stateless with respect to the printer. Each call passes m_printerName.
        /// </summary>
        private FARGOPRINTERSDKLib.FSDKPassword objPwd = null;

        /// <summary>
        /// Initialize the Password COM object.
        /// </summary>
        /// <param name="printerName">Printer name</param>
        public Password(string printerName) : base(printerName)
        {
            objPwd = new FARGOPRINTERSDKLib.FSDKPasswordClass();
        }

        /// <summary>
        /// EnablePrint allows or denies printing of card data. If the password has been enabled with EnablePassword, 
        /// printing is enabled by using the printer COM with this password and subsequently calling this function with the correct password.
        /// </summary>
        /// <param name="password">The password to unlock the printer.</param>
        /// <returns>true if correct password, false otherwise.</returns>
        public bool EnablePrint(string password)
        {
            FARGOPRINTERSDKLib.FSDK_ERROR ret;

            // The COM method returns its status directly instead of through an out argument, so
            // the bool result comes from ConvertFSDK_ERROR.
            ret = objPwd.EnablePrint(m_printerName, password);
            return ConvertFSDK_ERROR(ret);
        }

        /// <summary>
        /// Verifies the given password against the printer password.
        /// </summary>
        /// <param name="password">The password for the printer.</param>
        public bool VerifyPassword(string password)
        {
            FARGOPRINTERSDKLib.FSDK_ERROR ret;

            // The return value is whatever ConvertFSDK_ERROR yields for this status.
            ret = objPwd.VerifyPassword(m_printerName, password);
            return ConvertFSDK_ERROR(ret);
        }

        ///<summary>
        /// Verifies the current password and sets a new password if the current one is correct.
        /// </summary>
        public bool ChangePassword(string currentPassword, string newPassword)
        {
            FARGOPRINTERSDKLib.FSDK_ERROR ret;

            // The current password is checked by the COM layer, so the change and its check happen
            // in one call.
            ret = objPwd.ChangePassword(m_printerName, currentPassword, newPassword);
            return ConvertFSDK_ERROR(ret);
        }


        /// <summary>
        /// Using the password with this function  is an optional way to activate software password control in the printer driver. Using this function with the correct password enables or disables password enforcement without setting or changing the password. See the ChangePassword function for an alternative method, which enables password enforcement and changes the password in one step.
        /// To enable password control for the printer, call the function with true and the current password. Password control will then be enabled until the printer driver COM shuts down automatically or EnablePassword is called and the correct password is entered with false.
        /// If you enable or disable password control using this function, the setting will not be remembered the next time the PC starts up or the printer driver software is reloaded. To ensure that password control is always on, use ChangePassword instead.
        /// </summary>
        /// <param name="password">The password - if correct, the password control will be enabled/disabled.</param>
        /// <param name="enable">true to enable password control, false to disable it.</param>
        public void EnablePassword(string password, bool enable)
        {
            // This is the only Password member whose result is not converted. No status comes
            // back, so the caller cannot tell whether the password was accepted.
            objPwd.set_EnablePassword(m_printerName, password, enable);
        }

        /// <summary>
        /// Determines whether password control is enabled or disabled.
        /// </summary>
        /// <returns>Is password control enabled or disabled?</returns>
        public bool PasswordEnabled
        {
            get
            {
                FARGOPRINTERSDKLib.FSDK_ERROR ret;
                // The property getter returns a status code. Its mapping to true or false comes
                // from ConvertFSDK_ERROR.
                ret = objPwd.get_PasswordEnabled(m_printerName);
                return ConvertFSDK_ERROR(ret);
            }
        }
    }
}
