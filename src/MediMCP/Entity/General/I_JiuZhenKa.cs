using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_JiuZhenKa
    {

    }
}
