/*
 * One address to look up, plus a flag that Contact sets once the address is found and the Outlook
 * Find filter built from it. The filter matches the address in any of the three e-mail fields and,
 * when an X400 value is given, also matches that value in the same fields.
 */
using Seal.Slogger;

namespace RennoVel
{
  public class MailFinder
  {
    public string MailAddress;
    public string X400;
    public bool Processed;
    public string FindParameter;

    public MailFinder(string mail, string x400)
    {
      this.MailAddress = mail;
      this.X400 = x400;
      this.Processed = false;
      // A double quote inside a value is doubled, so it cannot end the quoted value early.
      string quoted_mail = mail?.Replace("\"", "\"\"");
      // A null mail leaves quoted_mail null, which string.Format writes as an empty string inside
      // the quotes.
      if (string.IsNullOrEmpty(x400))
      {
        this.FindParameter = string.Format("[Email1Address]=\"{0}\" or [Email2Address]=\"{0}\" or [Email3Address]=\"{0}\"", quoted_mail);
      }
      else
      {
        this.FindParameter = string.Format("[Email1Address]=\"{0}\" or [Email2Address]=\"{0}\" or [Email3Address]=\"{0}\" or [Email1Address]=\"{1}\" or [Email2Address]=\"{1}\" or [Email3Address]=\"{1}\" ", quoted_mail, x400.Replace("\"", "\"\""));
      }
    }
  }
}
