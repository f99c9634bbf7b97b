using Seal.Slogger;

namespace RennoVel
{
  public class MailFinder
  {
    public string MailAddress;
    public string X400;
    public bool Processed;
    public string FindParameter;

    /// <summary>
    /// When x400 is null or empty, the filter only tests the three e-mail fields against mail.
    /// </summary>
    public MailFinder(string mail, string x400)
    {
      this.MailAddress = mail;
      this.X400 = x400;
      this.Processed = false;
      if (string.IsNullOrEmpty(x400))
      {
        // The address is put into the filter as given, so a double quote inside it would end the
        // quoted value early.
        this.FindParameter = string.Format("[Email1Address]=\"{0}\" or [Email2Address]=\"{0}\" or [Email3Address]=\"{0}\"", mail);
      }
      else
      {
        this.FindParameter = string.Format("[Email1Address]=\"{0}\" or [Email2Address]=\"{0}\" or [Email3Address]=\"{0}\" or [Email1Address]=\"{1}\" or [Email2Address]=\"{1}\" or [Email3Address]=\"{1}\" ", mail, x400);
      }
    }
  }
}
