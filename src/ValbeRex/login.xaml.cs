/*
 * Login window: it prefills the email from a JSON file in the app directory, checks the
 * credentials through PPprintDB, and on success opens MainWindow with the seller, stores only the
 * email, and closes itself.
 */
using ObveNia;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValbeRex
{
    /// <summary>
    /// login.xaml 的交互逻辑
    /// </summary>
    public partial class login : Window
    {
        public login()
        {
            InitializeComponent();


            // Any read or parse failure is swallowed, so the window still opens with an empty
            // email field.
            try
            {
                string buf = LocalTextFile.Read(AppConfig.CurrentDirectory + "/login.txt");
                if (buf != null && buf != "")
                {
                    PrintSellerModel pa = JsonHelper.DeserializeJsonToObject<PrintSellerModel>(buf);
                    if (pa != null)
                    {
                        textBox_email.Text = pa.Email;
                    }
                }
            }
            catch
            {
            }
        }

        private void button_logon_Click(object sender, RoutedEventArgs e)
        {
            PrintSellerModel ps = new PrintSellerModel();

            ps.Email = textBox_email.Text;
            ps.Pwd = passwordBox_pwd.Password;

            string ret = PPprintDB.getInstance().Login(ps);
            // Login counts as successful only when it returns exactly the entered email; any other
            // value, including null, shows the mismatch message.
            if (ret == ps.Email)
            {
                MainWindow w = new MainWindow();
                w.setPrintSeller(ps);
                w.Show();

                // 只记住账号，不保存密码
                LocalTextFile.Write(AppConfig.CurrentDirectory + "/login.txt", JsonHelper.SerializeObject(new PrintSellerModel { Email = ps.Email }));
                this.Close();
            }
            else
            {
                MessageBox.Show("账号密码不匹配！");
            }
        }

        private void button_contact_Click(object sender, RoutedEventArgs e)
        {
            String uri = @"http://wpa.qq.com/msgrd?v=3&uin=100000001&site=qq&menu=yes";
            // Hands the fixed URL to the shell, which opens it with the default handler.
            System.Diagnostics.Process.Start(uri);
        }
    }
}
