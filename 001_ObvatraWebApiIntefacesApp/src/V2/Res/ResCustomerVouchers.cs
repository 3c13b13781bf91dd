/*
 * Response listing a customer's vouchers. Each has redeem and product IDs, display value text, an
 * order number, a title, a date and an optional validation date. Test content adds two sample
 * vouchers.
 */
using System;
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResCustomerVouchers : NResponse
	{
		public List<VoucherEntry> Vouchers { get; set; }

        /// <summary>
        /// Testing proposes only
        /// </summary>
        public void GenerateTestContent()
        {
            // Replaces any existing list. The first sample is 30 hours old with no validation
            // date; the second is 20 hours old and validated now, so both ValidatedDate cases are
            // covered.
            Vouchers = new List<VoucherEntry>();
            Vouchers.Add(new VoucherEntry() { coreRedeemCustomerID = 22, 
                                              ProductID = 45, 
                                              Date = DateTime.Now.AddHours(-30), 
                                              OrderNr = "#1447425511-7", 
                                              Title = "Douglas -20% Gutschein", 
                                              ValidatedDate = null,
                                              ValueText = "Wert: 20" });
            Vouchers.Add(new VoucherEntry() { coreRedeemCustomerID = 123, 
                                              ProductID = 321, 
                                              Date = DateTime.Now.AddHours(-20), 
                                              OrderNr = "#1447424146-7", 
                                              Title = "Humanic Gutschein", 
                                              ValidatedDate = DateTime.Now,
                                              ValueText = "Wert: 10" });
        }

        public class VoucherEntry
        {
            public Int64 coreRedeemCustomerID { get; set; }
            public Int64 ProductID { get; set; }

            /// <summary>
            /// The value is held as display text such as "Wert: 20", not as a number, so it cannot
            /// be summed without parsing.
            /// </summary>
            public string ValueText { get; set; }
            public DateTime Date { get; set; }
            public string OrderNr { get; set; }
            public string Title { get; set; }
            /// <summary>
            /// Null when the voucher has no validation date, as in the first sample.
            /// </summary>
            public DateTime? ValidatedDate { get; set; }
        }

	}
}
