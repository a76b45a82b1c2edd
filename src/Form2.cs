/*
 * Opens a fixed, read-only quick guide to operating the program.
 */
namespace ElriVel
{
    //簡易操作説明の画面
    public partial class Form2 : Form
    {
        public Form2()
        {
            InitializeComponent();
        }
    }
}
