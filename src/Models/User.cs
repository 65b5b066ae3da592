/*
 * Data entity mapped to the Users table, with display names for UI labels and length caps of 20, 3
 * and 30 characters on Name, Gender and Location.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BIMLib.Models
{
    [Table("Users")]
    public class User
    {
        /// <summary>
        /// 自动生成的主键
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        [DisplayName("姓名")]
        [StringLength(20)]
        public string Name { get; set; }

        /// <summary>
        /// 员工年龄
        /// </summary>
        [DisplayName("年龄")]
        public int Age { get; set; }

        [DisplayName("性别")]
        [StringLength(3)]
        public string Gender { get; set; }

        [DisplayName("地区")]
        [StringLength(30)]
        public string Location { get; set; }
    }
}
