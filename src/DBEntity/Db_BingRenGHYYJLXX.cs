using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.BizMenZhen.DBEntity
{
    public class Db_BingRenGHYYJLXX
    {

    }
}
