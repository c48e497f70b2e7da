/*
 * Plain holders for the company, user, licence and application settings the shell exposes;
 * ShellContext creates one of each. Most fields start as empty strings rather than null. The
 * company database path is copied once from the custom files root. Panel colours are stored as
 * Color values but read and written as packed ARGB integers.
 */
using System.ComponentModel;
using System.IO;
using System;
using System.Drawing;

namespace Sage.UI.WorkingArea
{
  public class CompanyInfo
  {
    public string Code;
    public string Name;
    public string ConnectionString;
    public ClientDataProviders ClientDataProvider;
    public int FiscalNumber;
    public string Address;
    public string DatabaseFilesPath;
    public int CurrentYear;
    public string FiscalId;
    private string m_Logo;

    internal CompanyInfo()
    {
      this.Code =
        this.Name =
        this.ConnectionString =
        this.m_Logo =
        this.Address = "";
      this.FiscalNumber = 0;
      this.ClientDataProvider = ClientDataProviders.SqlNativeClientProvider;
      this.DatabaseFilesPath = "";
      // Taken from the clock when the object is built, so it does not roll over if the process
      // runs past year end.
      this.CurrentYear = System.DateTime.Now.Year;
    }


    /// <summary>
    /// Current DataBase Working Area Path.
    /// (%DB_WORKINGAREA%).
    /// </summary>
    public string DatabaseWorkingAreaFilesPath
    {
      get
      {
        // With the default empty DatabaseFilesPath this yields the relative path UI\WorkingArea,
        // which file APIs resolve against the current directory.
        return Path.Combine(DatabaseFilesPath, "UI", "WorkingArea");
      }
    }

    public string Logo
    {
      get
      {
        return m_Logo;
      }
      set
      {
        m_Logo = value;
      }
    }


  }

  public class UserInfo
  {
    public string UserName;
    public string UserGroup;
    public string DisplayName;

    internal UserInfo()
    {
      UserName = UserGroup = DisplayName = "";
    }
  }


  public class LicenseInfo
  {
    public string LicenseeName;
    public long SerialNumber;
    public string ContractType;
    public string ContractExpirationDate;

    internal LicenseInfo()
    {
      LicenseeName = ContractType = ContractExpirationDate = "";
      SerialNumber = 0;
    }
  }

  public class ApplicationInfo
  {
    public string Code;
    public string SubCode;
    public string Name;
    public string LanguageCode;
    /// <summary>
    /// Opaque white; ToArgb gives -1 because all four bytes are 255 and the packed value is signed.
    /// </summary>
    private Color m_GradientTopPanel = Color.FromArgb(255, 255, 255, 255);
    private Color m_GradientBottomPanel = Color.FromArgb(255, 191, 219, 255);
    private string m_DataSetStyle = "blue";
    private string m_FeedFile = "Feed.xsl";
    private string m_DefaultSite = "about:blank";

    internal ApplicationInfo()
    {
      Code = SubCode = Name = "";
      LanguageCode = "PTG";
    }

    public string DefaultSite 
    {
      get
      {
        return m_DefaultSite;
      }
      set
      {
        m_DefaultSite = value;
      }
    }

    /// <summary>
    /// The setter expects a full 32-bit ARGB value, so the alpha byte must be included; an RGB-only
    /// value such as 0x00FF00 gives alpha 0, a fully transparent colour.
    /// </summary>
    public int GradientTopPanel
    {
      get
      {
        return m_GradientTopPanel.ToArgb();
      }
      set
      {
        m_GradientTopPanel = Color.FromArgb(value);
      }
    }

    public int GradientBottomPanel
    {
      get
      {
        return m_GradientBottomPanel.ToArgb();
      }
      set
      {
        m_GradientBottomPanel = Color.FromArgb(value);
      }
    }

    public string FeedFile
    {
      get
      {
        return m_FeedFile;
      }
      set
      {
        m_FeedFile = value;
      }
    }

    public string DataSetStyle
    {
      get
      {
        return m_DataSetStyle;
      }
      set
      {
        m_DataSetStyle = value;
      }
    }

    public string ApplicationPrefix()
    {
      return ApplicationPrefix(LanguageCode);
    }

    /// <summary>
    /// A non-empty sub-code replaces Code, and a non-empty language code is appended after a dot:
    /// Code A, empty SubCode and PTG give A.PTG, while SubCode B with an empty language gives B.
    /// </summary>
    public string ApplicationPrefix(string languageSubCode)
    {
      //Result...
      string result = Code;

      //If...
      if (SubCode != "")
        //...assign sub-code...
        result = SubCode;

      //If...
      if (languageSubCode != "")
        //...add language code...
        result += @"." + languageSubCode;

      //Return...
      return result;
    }
  }


  public class ShellContext
  {
    public PathInfo PathInfo;
    public CompanyInfo CompanyInfo;
    public UserInfo UserInfo;
    public ApplicationInfo ApplicationInfo;
    public LicenseInfo LicenseInfo;

    internal ShellContext()
    {
      PathInfo = new PathInfo();
      CompanyInfo = new CompanyInfo();
      UserInfo = new UserInfo();
      ApplicationInfo = new ApplicationInfo();
      LicenseInfo = new LicenseInfo();

      // The string is copied here, so later assignments to PathInfo.CustomFilesPath do not update
      // the company's database path.
      CompanyInfo.DatabaseFilesPath = PathInfo.CustomFilesPath;
    }

    internal void Dispose()
    {
    }
  }
}
