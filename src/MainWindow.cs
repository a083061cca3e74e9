/*
 * Drives a small window that reads the first line of a chosen text file, formats it as a DPS=
 * message and sends it as one UDP datagram to a LED display at the IP and port typed on screen.
 * Settings are loaded into the controls at construction and written back to the exe's config file
 * on the second press of either power button, which then closes the window. The first press sends
 * the message and starts ScrollTimer, whose one-second ticks call scrollText through the static
 * AppWindow reference. Each time the text has scrolled off the display, the file is re-read and
 * sent again.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Net.Sockets;
using System.Configuration;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace ACADIA_Connector_V
{
    public static class ScrollTimer
    {
        /// <summary>
        /// One timer shared by the whole program. Its Tick handler is attached in Start through
        /// MainWindow.AppWindow, so the window must have been constructed before Start is called.
        /// </summary>
        static DispatcherTimer _timer = new DispatcherTimer();

        public static void Start()
        {
         
            // Ticks once per second (hours, minutes, seconds = 0, 0, 1). Since each tick drops one
            // leading character, this is also the scroll speed.
            _timer.Interval = new TimeSpan(0, 0, 1);
            _timer.Tick += MainWindow.AppWindow.dispatcherTimer_Tick;
            _timer.Start();
        }

        static void Stop()
        {
            _timer.Stop();
        }
    }

    public partial class MainWindow : Window
    {

        /// <summary>
        /// Opened from the running exe's own config file. The constructor reads settings through
        /// ConfigurationManager.AppSettings, but the save in the power-button handlers goes through
        /// this object.
        /// </summary>
        Configuration configuracao = ConfigurationManager.OpenExeConfiguration(Assembly.GetEntryAssembly().Location);

        /// <summary>
        /// Set by the constructor so the static ScrollTimer can reach this window's tick handler.
        /// </summary>
        public static MainWindow AppWindow;
        /// <summary>
        /// Index of the first character shown on the display. It starts at 0 and restarts at 4
        /// after each resend, which skips the DPS= prefix.
        /// </summary>
        int scrollPos;
        /// <summary>
        /// Counts presses shared by btnClose and btnPowerON_Click: 1 starts sending and scrolling,
        /// 2 saves settings and closes.
        /// </summary>
        int estado;
        /// <summary>
        /// Last formatted message. It is set only when the file was read successfully and is null
        /// until then.
        /// </summary>
        public string textoParaExibicao;

        public MainWindow()
        {
            InitializeComponent();
            MainWindow.AppWindow = this;

            txtIP.Text = ConfigurationManager.AppSettings.Get("Ip");
            txtPort.Text = ConfigurationManager.AppSettings.Get("Port");
            txtSourceFile.Text = ConfigurationManager.AppSettings.Get("SourceFile");
            cbCodificacao.Text = ConfigurationManager.AppSettings.Get("Codificacao");
            cbArquivoFonte.Text = ConfigurationManager.AppSettings.Get("Fabricante");
            // Only the exact text True checks the box. The save path writes IsChecked.ToString(),
            // which gives True, False, or an empty string for null.
            cbCaixaAlta.IsChecked = ConfigurationManager.AppSettings.Get("CaixaAlta") == "True";
            cbRemoveAcentos.IsChecked = ConfigurationManager.AppSettings.Get("RemoveAcentos") == "True";


        }
        //Direciona o posicionamento do texto 
        public void scrollText(string texto)
        {
            // Until a first line has been read and formatted there is nothing to scroll.
            if (texto == null) return;
            // The comparison uses the old value. With a 12-character text, positions 1 to 12 are
            // shown on successive ticks, and Substring(12) is empty once the text has fully
            // scrolled off. On the next tick the old value 12 exceeds 11, so the file is re-read
            // and resent.
            if (scrollPos++ > texto.Length - 1)
            {
                // Position 4 skips the DPS= prefix. The Substring below still uses the old texto
                // passed in, so the new text appears from the next tick on.
                scrollPos = 4;
                openSendFile();
            }
            tbVisor.Text = texto.Substring(scrollPos);
        }

        //O método será chamado quando a contagem chegar a 1
        public void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Reads the shared field instead of being given the text, so a resend inside
            // scrollText changes what the next tick shows.
            scrollText(MainWindow.AppWindow.textoParaExibicao);
        }
        private void btnClose(object sender, RoutedEventArgs e)
        {
            // Pre-increment: the first click makes estado 1 and the second makes it 2, while later
            // clicks fall to default and do nothing. btnPowerON_Click shares this counter, so a
            // press on either button advances the one sequence.
            switch (++estado)
            {
                case 1:
                    btnPower.Visibility = Visibility.Hidden;
                    btnPowerON.Margin = new Thickness(356, 14, 0, 0);
                    btnPowerON.Visibility = Visibility.Visible;
                    // Sends once right away, before the timer's first tick one second later.
                    openSendFile();
                    tbVisor.TextAlignment = TextAlignment.Left;
                    ScrollTimer.Start();
                    break;
                case 2:
                    // Each key is set through its existing entry, so it must already exist in the
                    // config file. Save with Modified then writes the changed values before the
                    // window closes.
                    configuracao.AppSettings.Settings["Ip"].Value = txtIP.Text;
                    configuracao.AppSettings.Settings["Port"].Value = txtPort.Text;
                    configuracao.AppSettings.Settings["SourceFile"].Value = txtSourceFile.Text;
                    configuracao.AppSettings.Settings["Codificacao"].Value = cbCodificacao.Text;
                    configuracao.AppSettings.Settings["CaixaAlta"].Value = cbCaixaAlta.IsChecked.ToString();
                    configuracao.AppSettings.Settings["RemoveAcentos"].Value = cbRemoveAcentos.IsChecked.ToString();
                    configuracao.Save(ConfigurationSaveMode.Modified);
                    Close();
                    break;
                default:
                    break;
            }

        }
 
        /// <summary>
        /// The window is moved by updating its Left and Top by the drag offsets.
        /// </summary>
        public void onDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Left += e.HorizontalChange;
            Top += e.VerticalChange;
        }
        /*
         * Essa função faz dois trabalhos básicos:
         * - Primeiro, lê a primeira linha do arquivo ASCII
         * - Segundo, coloca a string no formato esperado pelo ACADIA e envia via porta UDP
         * 
         */
        private void openSendFile()
        {

            // Any combo text other than the four names checked below keeps this ASCII default.
            string AcadiaString = "";
            Encoding enconding = Encoding.ASCII;
            if (cbCodificacao.SelectionBoxItem.ToString().Equals("ASCII"))
            {
                enconding = Encoding.ASCII;
            }
            else if (cbCodificacao.SelectionBoxItem.ToString().Equals("UTF-7"))
            {
                enconding = Encoding.UTF7;
            }
            else if (cbCodificacao.SelectionBoxItem.ToString().Equals("UTF-8"))
            {
                enconding = Encoding.UTF8;
            }
            else if (cbCodificacao.SelectionBoxItem.ToString().Equals("UNICODE"))
            {
                enconding = Encoding.Unicode;
            }
                
            
            try
            {
                // Opens the path in txtSourceFile, which the Teste handler fills, and reads only
                // the first line.
                StreamReader stream = new StreamReader(txtSourceFile.Text, enconding);
               // ReadLine returns null for an empty file. Insert then throws, and the catch below
               // shows the error, leaves textoParaExibicao unchanged and sends nothing.
               AcadiaString = stream.ReadLine();                  // Le a primeira linha do arquivo ASCII
                stream.Close();
              
                // Wraps the line as DPS= plus the text plus two spaces and a NUL character. For
                // example, Ola becomes a 10-character message: 4 for the prefix, 3 for the text, 2
                // spaces and the NUL.
                AcadiaString = AcadiaString.Insert(0, "DPS=");      // Esse trecho, apenas prepara a string, no formato aceito pelo ACADIA
                AcadiaString += "  \0";
                // Upper-casing runs before accent removal, so ção first becomes ÇÃO and then CAO
                // through the capital-letter replacements.
                if (cbCaixaAlta.IsChecked == true) { AcadiaString = AcadiaString.ToUpper(); }
                // Depends on item order in the encoding combo: only the item at index 1 turns
                // semicolons into hyphens.
                if (cbCodificacao.SelectedIndex == 1)
                {
                    AcadiaString = AcadiaString.Replace(";", "-");
                }
                /*Acentos*/
                if (cbRemoveAcentos.IsChecked.Equals(true))
                {

                    // The bytes are later produced with Encoding.ASCII, which turns any remaining
                    // non-ASCII character into a question mark. These replacements keep accented
                    // letters readable as plain letters on the display.
                    AcadiaString = AcadiaString.Replace("´", "'");
                    AcadiaString = AcadiaString.Replace("ç", "c");
                    AcadiaString = AcadiaString.Replace("Ç", "C");
                    AcadiaString = AcadiaString.Replace("á", "a");
                    AcadiaString = AcadiaString.Replace("à", "a");
                    AcadiaString = AcadiaString.Replace("ã", "a");
                    AcadiaString = AcadiaString.Replace("â", "a");
                    AcadiaString = AcadiaString.Replace("ã", "a");
                    AcadiaString = AcadiaString.Replace("Á", "A");
                    AcadiaString = AcadiaString.Replace("À", "A");
                    AcadiaString = AcadiaString.Replace("Ã", "A");
                    AcadiaString = AcadiaString.Replace("Â", "A");
                    AcadiaString = AcadiaString.Replace("Ã", "a");
                    AcadiaString = AcadiaString.Replace("é", "e");
                    AcadiaString = AcadiaString.Replace("è", "e");
                    AcadiaString = AcadiaString.Replace("ê", "e");
                    AcadiaString = AcadiaString.Replace("É", "E");
                    AcadiaString = AcadiaString.Replace("È", "E");
                    AcadiaString = AcadiaString.Replace("Ê", "E");
                    AcadiaString = AcadiaString.Replace("í", "i");
                    AcadiaString = AcadiaString.Replace("ì", "i");
                    AcadiaString = AcadiaString.Replace("î", "i");
                    AcadiaString = AcadiaString.Replace("Í", "I");
                    AcadiaString = AcadiaString.Replace("Ì", "I");
                    AcadiaString = AcadiaString.Replace("Î", "I");
                    AcadiaString = AcadiaString.Replace("ó", "o");
                    AcadiaString = AcadiaString.Replace("ò", "o");
                    AcadiaString = AcadiaString.Replace("õ", "o");
                    AcadiaString = AcadiaString.Replace("ô", "o");
                    AcadiaString = AcadiaString.Replace("Ó", "O");
                    AcadiaString = AcadiaString.Replace("Ò", "O");
                    AcadiaString = AcadiaString.Replace("Ô", "O");
                    AcadiaString = AcadiaString.Replace("Õ", "O");
                    AcadiaString = AcadiaString.Replace("Ô", "O");
                    AcadiaString = AcadiaString.Replace("ú", "u");
                    AcadiaString = AcadiaString.Replace("ù", "u");
                    AcadiaString = AcadiaString.Replace("û", "u");
                    AcadiaString = AcadiaString.Replace("Ú", "U");
                    AcadiaString = AcadiaString.Replace("Ù", "U");
                    AcadiaString = AcadiaString.Replace("Û", "U");
                }
                // Stored before sending, so the scroll uses the new text even if the UDP send
                // below fails.
                textoParaExibicao = AcadiaString;
            }
            // Caso o arquivo não possa ser lido. Exibe mensagem informando erro e não envia nada!
            catch (Exception e)
            {
                String messageBoxText = "Ocorreu um erro ao ler o arquivo. O tipo de exceção foi:" + e.ToString();
                MessageBox.Show(this, messageBoxText, "Erro!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Esse trecho apenas envia a string formatada para o dispositivo LED
            UdpClient udpClient = new UdpClient();


            try
            {
        

                // The port comes from txtPort. A non-numeric port makes int.Parse throw, and
                // the catch below reports it.
                udpClient.Connect(this.txtIP.Text,int.Parse(this.txtPort.Text));             // IP e porta do dispositivo de LED informados na tela
                /*Converte a string para Byte*/
                Byte[] senddata = System.Text.Encoding.ASCII.GetBytes(AcadiaString);
                // Connect only fixes the default remote endpoint for UDP. Send then transmits the
                // whole message, NUL included, as one datagram.
                udpClient.Send(senddata, senddata.Length);                                      // Aqui, manda a string para o ACADIA
                // Shows the full message, prefix included, until the next scroll tick replaces it
                // with a substring.
                tbVisor.Text = AcadiaString;
            }
            // Caso o IP não seja o correto. Exibe mensagem informando erro!
            catch (Exception e)
            {
                String messageBoxText = "Ocorreu um erro. O tipo de exceção foi:" + e.ToString();
                MessageBox.Show(this, messageBoxText, "Erro!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Closed whether or not the send succeeded.
                udpClient.Close();
            }
        }

       
       

        private void btnTeste_Click(object sender, RoutedEventArgs e)
        {
            
        }
        //Abre a janela de seleção de arquivos do PC
        private void btnBrowseFiles_Click(object sender, RoutedEventArgs e)
        {
            
               // ShowDialog returns a nullable bool, and its text is True only when the user
               // confirmed a file.
               OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Text Files|*.txt";                             // Só aceita arquivos do tipo TXT 
            openFileDialog.DefaultExt = "*.txt";
            openFileDialog.Title = "Selecione o arquivo com os dados para o ACADIA";
            /*Aqui é adicionado o caminho do arquivo a texto de origem*/
            if (openFileDialog.ShowDialog().ToString().Equals("True"))  {
                // The chosen path goes into cbArquivoFonte, not txtSourceFile, and openSendFile
                // reads only txtSourceFile.
                this.cbArquivoFonte.Text = openFileDialog.FileName;
            }    
            
           
 
        }
        private void Teste(object sender, RoutedEventArgs e)
        {
          
               // Same dialog as btnBrowseFiles_Click, but here the chosen path goes into
               // txtSourceFile, the path openSendFile reads.
               OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Text Files|*.txt";                             // Só aceita arquivos do tipo TXT 
            openFileDialog.DefaultExt = "*.txt";
            openFileDialog.Title = "Selecione o arquivo com os dados para o ACADIA";
            /*Aqui é adicionado o caminho do arquivo a texto de origem*/
            if (openFileDialog.ShowDialog().ToString().Equals("True")) this.txtSourceFile.Text = openFileDialog.FileName;
            
           
 
        }

        private void btnPowerON_Click(object sender, RoutedEventArgs e)
        {

            // Same two-step sequence and the same estado counter as btnClose.
            switch (++estado)
            {
                case 1:
                    btnPower.Visibility = Visibility.Hidden;
                    btnPowerON.Margin = new Thickness(356, 14, 0, 0);
                    btnPowerON.Visibility = Visibility.Visible;
                    openSendFile();
                    tbVisor.TextAlignment = TextAlignment.Left;
                    ScrollTimer.Start();
                    break;
                case 2:
                    configuracao.AppSettings.Settings["Ip"].Value = txtIP.Text;
                    configuracao.AppSettings.Settings["Port"].Value = txtPort.Text;
                    configuracao.AppSettings.Settings["SourceFile"].Value = txtSourceFile.Text;
                    configuracao.AppSettings.Settings["Codificacao"].Value = cbCodificacao.Text;
                    configuracao.AppSettings.Settings["CaixaAlta"].Value = cbCaixaAlta.IsChecked.ToString();
                    configuracao.AppSettings.Settings["RemoveAcentos"].Value = cbRemoveAcentos.IsChecked.ToString();
                    configuracao.Save(ConfigurationSaveMode.Modified);
                    Close();
                    break;
                default:
                    break;
            }
        }

      
    }
}
