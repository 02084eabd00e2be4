/*
 * Holds one mail's subject, recipients, sender, date, attachment, body and tag as public string
 * fields, which a new instance sets to empty strings.
 */
namespace MailPreview
{
  /// <summary>
  /// mail properties definition
  /// </summary>
  class MailProperty
  {
    public string StrSubject;
    public string StrTo;
    public string StrCc;
    public string StrFrom;
    public string StrDate;
    public string StrAttachment;
    public string StrBody;
    public string strTag;

    /// <summary>
    /// Constructor
    /// </summary>
    public MailProperty()
    {
      // Starting from empty rather than null lets callers read a fresh instance, for example its
      // Length, without null checks.
      StrSubject = string.Empty;
      StrTo = string.Empty;
      StrCc = string.Empty;
      StrFrom = string.Empty;
      StrDate = string.Empty;
      StrAttachment = string.Empty;
      StrBody = string.Empty;
      strTag = string.Empty;
    }
  }
}
