/*
 * Holds one string, DataCol01, with no logic; it is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.ORM
{
    public class CommonTempEntity
    {
        public string DataCol01 { get; set; }
    }
}
