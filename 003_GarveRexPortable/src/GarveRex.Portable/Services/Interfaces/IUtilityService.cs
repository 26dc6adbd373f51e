namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Utility services is implemented in specific operating systems to perform functions such as email any support issues, and open internet urls and to share content to other apps (e.g. twitter, sms).
    /// </summary>
    public interface IUtilityService
    {
        void SendEmail(string emailAddress, string subject);

        void SendEmail(string emailAddress, string subject, string body);

		bool IsImperialCountryCode();

        void OpenUrl(string url);

        /// <summary>
        /// shareType defaults to the MIME type text/plain, so sharing plain text needs only the
        /// text and a title.
        /// </summary>
        void ShareTask(string text, string title, string shareType = "text/plain");
    }
}
