/*
 * Builds a twelve-line sample order and hands it to ClientPrint.GarlaLin with report.xaml,
 * printing the page count and then printing directly. QuasaliaPrintName sets the labels for some
 * properties; Price and Date have none. The dispatcher loop at the end keeps the thread alive
 * until the queued work finishes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using GarlaLin.Attributes;

namespace GarlaLin.Example
{
    public class OrderLine
    {
        [QuasaliaPrintName("商品")]
        public string Product { get; set; }
        [QuasaliaPrintName("数量")]
        public int Quantity { get; set; }
        public decimal Price { get; set; }
    }

    public class Order
    {
        [QuasaliaPrintName("订单号")]
        public string OrderNo { get; set; }
        [QuasaliaPrintName("客户")]
        public string Customer { get; set; }
        public DateTime Date { get; set; }
        public List<OrderLine> Lines { get; set; }
    }

    static class Report
    {
        public static void Run()
        {
            var order = new Order { OrderNo = "SO-2026-0001", Customer = "华东贸易有限公司", Date = DateTime.Today, Lines = new List<OrderLine>() };
            for (int i = 1; i <= 12; i++)
            {
                order.Lines.Add(new OrderLine { Product = "商品 " + i, Quantity = i, Price = 9.5m * i });
            }

            var printer = new global::ClientPrint.GarlaLin("report.xaml", order, null);
            Console.WriteLine("页数: " + printer.GetRenderResult().TotalPageSize);
            printer.PrintDirect();

            //  ApplicationIdle 的工作（生成 XPS 与打印）执行完后关闭调度器
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(Dispatcher.CurrentDispatcher.InvokeShutdown));
            // This blocks until InvokeShutdown runs. SystemIdle is below ApplicationIdle, so the
            // shutdown waits for that work.
            Dispatcher.Run();
        }
    }
}
