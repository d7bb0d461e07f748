// Part of the station server stand-in: a one-page PDF printout of a voucher.
using System.Text;
using SydeZo.ApiClient.Model;

namespace SydeZoServer
{
    public static class Printout
    {
        public static byte[] Pdf(int voucherId, VoucherTransporterDTO transporter)
        {
            var lines = new List<string> { $"Voucher {voucherId}", $"Printed {DateTime.Now:dd.MM.yyyy HH:mm}" };
            if (transporter != null)
                lines.Add($"Transporter {transporter.Name}, vehicle {transporter.VehicleNumber}, driver {transporter.NameOfDriver}");
            var text = new StringBuilder("BT /F1 14 Tf 50 780 Td 20 TL");
            foreach (var line in lines)
                text.Append($" ({line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) '");
            text.Append(" ET");

            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append($"{offset:0000000000} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
