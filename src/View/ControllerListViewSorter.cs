/*
 * Sorts ListView rows by one column. Most columns compare their text ordinally, while the column
 * numbered IPColumNumber compares parsed IP addresses. Setting Column picks the column and
 * direction, and Compare applies the direction last, negating the result for Descending and
 * returning 0 for None.
 */
using System.Collections;
using System.Net;
using System.Windows.Forms;

namespace Keyence.LJNavigator.View
{
	/// <summary>ControllerSelectionView非ソート列クリック時のイベント ハンドラ.</summary>
	public class ControllerListViewSorter : IComparer
	{
		private int _column;
		private SortOrder _order;
		public ControllerListViewSorter()
		{
			_column = 0;
			// Setting Column to 0 afterwards flips this to Ascending, since the column is
			// unchanged.
			_order = SortOrder.Descending;
		}
		public ControllerListViewSorter(int column, SortOrder order)
		{
			_column = column;
			_order = order;
		}
		/// <summary>次の2つのItemを比較するコード</summary>
		/// <param name="x">比較する最初の文字列またはオブジェクトです。</param>
		/// <param name="y">比較する 2 番目の文字列またはオブジェクトです。</param>
		/// <returns>x に対し y の値が小さい場合は負、x と y が等しい場合は 0、x に対し y の値が大きい場合は正の値。</returns>
		public int Compare(object x, object y)
		{
			var lv1 = (ListViewItem)x;
			var lv2 = (ListViewItem)y;
			//xとyを比較して、xの方が小さいときは負の数、同じときは0、
			//xの方が大きいときは正の数を返す
			var itemComp = 0;
			// IPColumNumber defaults to 0, so column 0 is compared as addresses unless it is set.
			if (_column != IPColumNumber)
			{
				itemComp = string.CompareOrdinal(lv1.SubItems[_column].Text, lv2.SubItems[_column].Text);
			}
			else
			{
				//(ipv6対応のため拡張 2020/04/21 TFS6258)
				IPAddress address1;
				var parsed1 = IPAddress.TryParse(lv1.SubItems[_column].Text, out address1);
				IPAddress address2;
				var parsed2 = IPAddress.TryParse(lv2.SubItems[_column].Text, out address2);
				// Rows whose text parses come before rows that fail to parse, and two failures
				// count as equal.
				if (!parsed1 && !parsed2)
					itemComp = 0;
				else if (parsed1 && !parsed2)
					itemComp = -1;
				else if (!parsed1)
					itemComp = 1;
				else
				{
					var bytes1 = address1.GetAddressBytes();
					var bytes2 = address2.GetAddressBytes();
					// Addresses are ordered by byte count first: 4 for IPv4 minus 16 for IPv6
					// gives -12, so IPv4 rows come first.
					itemComp = bytes1.Length - bytes2.Length;
					if (itemComp == 0)
						for (var i = 0; i < bytes1.Length; ++i)
						{
							itemComp = bytes1[i] - bytes2[i];
							if (itemComp != 0)
								break;
						}
				}
			}
			if (_order == SortOrder.Descending)
				//降順にソートするときは、比較結果に-1をかける
				itemComp = -itemComp;
			else if (_order == SortOrder.None)
				itemComp = 0;
			return itemComp;
		}
		/// <summary>データを表示している列</summary>
		public int Column
		{
			get
			{
				return _column;
			}
			set
			{
				//同じ列の時はソート方向を逆にする
				if (_column == value)
				{
					// With SortOrder.None no case matches, so the order stays None.
					switch (_order)
					{
						case SortOrder.Ascending:
							_order = SortOrder.Descending;
							break;
						case SortOrder.Descending:
							_order = SortOrder.Ascending;
							break;
					}
				}
				else
				{//違う列の時は、昇順にする
					_order = SortOrder.Ascending;
				}

				_column = value;
			}
		}
		/// <summary>ソート方向</summary>
		public SortOrder Order
		{
			get
			{
				return _order;
			}
			set
			{
				_order = value;
			}
		}

		/// <summary>IPアドレスを意味するカラムの列番号</summary> //(ipv6対応のため拡張 2020/04/21 TFS6258 stereo camera対応のため修正)
		public int IPColumNumber { get; set; }
	}
}
