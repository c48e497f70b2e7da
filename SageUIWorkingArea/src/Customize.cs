using System.Windows.Forms;

namespace Sage.UI.WorkingArea
{
  public partial class Customize: Form
  {

  }
}
