/*
 * Seller-side window. setPrintSeller loads the orders allocated to the logged-in seller into the
 * order grid and starts a download for every file, with the window as the DownloadNotify receiver.
 * Selecting an order shows its files; the print, complete, reject, refresh and history buttons act
 * on the selected order or on mPrintSeller, which setPrintSeller stores and every later server
 * call reuses. Download callbacks only ask for a repaint of the file grid on the UI thread.
 */
using ObveNia;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ValbeRex
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：分配给店铺的订单，下载、打印、完成、拒绝，历史订单
    /// </summary>
    public partial class MainWindow : Window, DownloadNotify
    {
        /// <summary>
        /// Code, Stime and Etime are overwritten by each action, so they hold whatever the last
        /// action set.
        /// </summary>
        PrintSellerModel mPrintSeller;

        public MainWindow()
        {
            InitializeComponent();

            listBox_printers.ItemsSource = PrintManager.getInstance().getPrinterList();
            // The history range defaults to the last seven days up to today.
            datePicker_stime.SelectedDate = DateTime.Today.AddDays(-7);
            datePicker_etime.SelectedDate = DateTime.Today;
        }

        // 获取分配的订单，下载订单的文件
        public void setPrintSeller(PrintSellerModel ps)
        {
            mPrintSeller = ps;

            List<UserPrintModel> orders = PPprintDB.getInstance().getAllocatePrintOrder(mPrintSeller);
            // Null means the query failed; an empty list is shown like any other result.
            if (orders == null)
            {
                MessageBox.Show("获取订单失败！");
                return;
            }
            dataGrid_orders.ItemsSource = orders;
            foreach (UserPrintModel order in orders)
            {
                foreach (DocModel doc in order.PrintFiles)
                {
                    // Runs again on every refresh, complete and reject, so files already fetched
                    // are requested again; the download tests show a file already on disk
                    // completes at once.
                    DownloadManager.getInstance().getFile(new DownloadModel { file = doc, DownNotify = this });
                }
            }
        }

        /// <summary>
        /// Shows a message and returns null when nothing is selected, so callers must check for
        /// null.
        /// </summary>
        UserPrintModel selectedOrder()
        {
            UserPrintModel order = dataGrid_orders.SelectedItem as UserPrintModel;
            if (order == null)
            {
                MessageBox.Show("请选择订单！");
            }
            return order;
        }

        private void dataGrid_orders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UserPrintModel order = dataGrid_orders.SelectedItem as UserPrintModel;
            dataGrid_files.ItemsSource = order == null ? null : order.PrintFiles;
        }

        private void checkBox_printer_Checked(object sender, RoutedEventArgs e)
        {
            PrinterModel pm = (sender as CheckBox).DataContext as PrinterModel;
            PrintManager.getInstance().addPrinter(pm.Name);
        }

        private void button_print_Click(object sender, RoutedEventArgs e)
        {
            UserPrintModel order = selectedOrder();
            if (order != null && PrintManager.getInstance().addPrintTask(order) == false)
            {
                MessageBox.Show("请先选择打印机！");
            }
            // Repaints so the PrintStatus and PrinterName values set on each DocModel become
            // visible.
            dataGrid_files.Items.Refresh();
        }

        // 完成/拒绝 选中的订单，然后刷新
        void procSelectedOrder(Func<PrintSellerModel, bool> proc, String failed)
        {
            UserPrintModel order = selectedOrder();
            if (order == null)
            {
                return;
            }
            // The order code travels inside the seller model because the complete and delete calls
            // take only a PrintSellerModel.
            mPrintSeller.Code = order.Code;
            if (proc(mPrintSeller) == false)
            {
                MessageBox.Show(failed);
            }
            // Reloads the allocated orders even after a failure, which also replaces a history
            // list shown in the grid.
            setPrintSeller(mPrintSeller);
        }

        private void button_complete_Click(object sender, RoutedEventArgs e)
        {
            procSelectedOrder(PPprintDB.getInstance().completeAllocatePrintOrder, "完成订单失败！");
        }

        private void button_reject_Click(object sender, RoutedEventArgs e)
        {
            procSelectedOrder(PPprintDB.getInstance().deleteAllocatePrintOrder, "拒绝订单失败！");
        }

        private void button_refresh_Click(object sender, RoutedEventArgs e)
        {
            setPrintSeller(mPrintSeller);
        }

        private void button_history_Click(object sender, RoutedEventArgs e)
        {
            mPrintSeller.Stime = datePicker_stime.SelectedDate ?? DateTime.Today;
            // Adding a day makes the end date inclusive: an end date picked as day 7 queries up to
            // midnight starting day 8.
            mPrintSeller.Etime = (datePicker_etime.SelectedDate ?? DateTime.Today).AddDays(1);
            List<UserPrintModel> orders = PPprintDB.getInstance().getAllocateHistoryPrintOrder(mPrintSeller);
            if (orders == null)
            {
                MessageBox.Show("获取历史订单失败！");
                return;
            }
            dataGrid_orders.ItemsSource = orders;
        }

        // 下载通知来自下载线程，在界面线程刷新文件列表
        void refreshFiles()
        {
            // Callbacks come from the download thread and the grid may only be touched on its own
            // thread; BeginInvoke queues the repaint without blocking the download.
            Dispatcher.BeginInvoke(new Action(() => dataGrid_files.Items.Refresh()));
        }

        public void ProgressChanged(Object obj)
        {
            refreshFiles();
        }

        public void Completed(Object obj)
        {
            refreshFiles();
        }

        public void Failed(Object obj)
        {
            refreshFiles();
        }
    }
}
