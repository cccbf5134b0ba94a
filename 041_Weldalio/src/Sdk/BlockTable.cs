using System;
using System.ComponentModel.DataAnnotations;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    
    /// 行情专用的block，这些都不是一般意义上的block
	public class BlockTable
	{
        /// <summary>
        /// "--" is the placeholder shown until a real increase string is set.
        /// </summary>
        string _increase = "--";

        /// <summary>
        /// Double.MinValue marks no value, so sorting by increase_value puts unset rows last in
        /// descending order.
        /// </summary>
        public double _increase_value = Double.MinValue;

        public BlockTable(){}

        /// <summary>
        /// Only bi, ic and cg are stored; na, nu and inc are accepted but ignored, so name, num and
        /// increase keep their defaults.
        /// </summary>
        public BlockTable(string na, string nu, string inc, string bi, string ic, Category cg)
        {
            BlockId = bi;
            IndexCode = ic;
            Category = cg;
        }
        [Display(Name = "板块名称")]
        public string name
        {
            get;
            set;
        }
        [Display(Name = "类型")]
        public Category Category
        {
            get;
            set;
        }

        [Display(Name = "品种数")]
        public int num
        {
            get;
            set;
        }
        [Display(Name = "涨幅")]
        public string increase
        {
            get
            {
                return _increase;
            }
            set
            {
                _increase = value;
            }
        }

        public double increase_value
        {
            get
            {
                return _increase_value;
            }
            set
            {
                _increase_value = value;
            }
        }

		public string BlockId { get; set; }
	    public string IndexCode { get; set; }
    }
}
