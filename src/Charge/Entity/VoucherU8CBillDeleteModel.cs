    /*
     * Plain data holders with no logic. VoucherU8CBillDeleteModel bundles a U8Cdeleteinfo, a
     * U8Cqueryinfo and a trantype string, while U8CReturn holds a separate set of string result
     * fields. Every property just reads or writes its private backing field, so nothing is
     * validated, converted or defaulted, and unset values stay null. Property names are lowercase
     * with underscores while the fields use camel case, so renaming a property changes its public
     * name without touching the field.
     */
    namespace WyglClass.Charge.Entity
    {
        /// <summary>
        /// The two nested objects are not created here: deleteinfo and queryinfo stay null until a
        /// caller assigns them, so code that reads their members must set or check them first.
        /// </summary>
        public class VoucherU8CBillDeleteModel
        {
            private U8Cdeleteinfo _deleteinfo;
            private U8Cqueryinfo _queryinfo;
            private string _trantype;
            public U8Cdeleteinfo deleteinfo { get => _deleteinfo; set => _deleteinfo = value; }
            public U8Cqueryinfo queryinfo { get => _queryinfo; set => _queryinfo = value; }
            /// <summary>
            /// 删除凭证，带过来的参数
            /// </summary>
            public string trantype { get => _trantype; set => _trantype = value; }
        }
        /// <summary>
        /// Both values are strings. date_delete takes no date type, so its format is whatever the
        /// caller writes into it.
        /// </summary>
        public class U8Cdeleteinfo
        {
            private string _coperator;
            private string _dateDelete;
            public string coperator { get => _coperator; set => _coperator = value; }
            public string date_delete { get => _dateDelete; set => _dateDelete = value; }
        }

        /// <summary>
        /// Range pairs such as djbh_from/djbh_to and djrq_from/djrq_to are stored independently,
        /// and nothing checks that the start precedes the end or that either one is filled.
        /// </summary>
        public class U8Cqueryinfo
        {
            private string _deptid;
            private string _djbhFrom;
            private string _djbhTo;
            private string _djrqFrom;
            private string _djrqTo;
            private string _djzt;
            private string _dwbm;
            private string _hbbm;
            private string _lrr;
            /// <summary>
            /// Paging values are strings, so the caller must format the numbers itself. For
            /// example, page 2 with 50 rows per page is set as "2" and "50", and no parsing or
            /// bounds check happens here.
            /// </summary>
            private string _pageNow;
            private string _pageSize;
            private string _shr;
            private string _wldx;
            private string _ywybm;
            /// <summary>
            /// 部门编码
            /// </summary>
            public string deptid { get => _deptid; set => _deptid = value; }
            /// <summary>
            /// 开始凭证号
            /// </summary>
            public string djbh_from { get => _djbhFrom; set => _djbhFrom = value; }
            /// <summary>
            /// 结束凭证号
            /// </summary>
            public string djbh_to { get => _djbhTo; set => _djbhTo = value; }
            /// <summary>
            /// 开始单据日期
            /// </summary>
            public string djrq_from { get => _djrqFrom; set => _djrqFrom = value; }
            /// <summary>
            /// 结束单据日期
            /// </summary>
            public string djrq_to { get => _djrqTo; set => _djrqTo = value; }
            /// <summary>
            /// 单据状态
            /// </summary>
            public string djzt { get => _djzt; set => _djzt = value; }
            /// <summary><![CDATA[
            /// 单位编码 
            /// ]]></summary>
            public string dwbm { get => _dwbm; set => _dwbm = value; }
            /// <summary>
            /// 合并编码
            /// </summary>
            public string hbbm { get => _hbbm; set => _hbbm = value; }
            /// <summary>
            /// 录入人
            /// </summary>
            public string lrr { get => _lrr; set => _lrr = value; }
            /// <summary>
            /// 当前页
            /// </summary>
            public string page_now { get => _pageNow; set => _pageNow = value; }
            /// <summary>
            /// 每页记录数
            /// </summary>
            public string page_size { get => _pageSize; set => _pageSize = value; }
            /// <summary>
            /// 审核人
            /// </summary>
            public string shr { get => _shr; set => _shr = value; }
            /// <summary>
            /// 往来单位
            /// </summary>
            public string wldx { get => _wldx; set => _wldx = value; }
            /// <summary>
            /// 业务员编码
            /// </summary>
            public string ywybm { get => _ywybm; set => _ywybm = value; }
        }
        /// <summary>
        /// All five members are strings, including status and errorcode, so callers compare text
        /// rather than numbers. data is kept as one raw string with no structure imposed on it
        /// here.
        /// </summary>
        public class U8CReturn
        {
            private string _status;
            private string _data;
            private string _taskNumber;
            private string _errorcode;
            private string _errormsg;
            public string status { get => _status; set => _status = value; }
            public string data { get => _data; set => _data = value; }
            public string taskNumber { get => _taskNumber; set => _taskNumber = value; }
            public string errorcode { get => _errorcode; set => _errorcode = value; }
            public string errormsg { get => _errormsg; set => _errormsg = value; }
        }
    }
