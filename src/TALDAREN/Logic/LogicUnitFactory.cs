/*
 * Declares an empty type marked Obsolete; it holds no members or logic.
 */
using System;

namespace TALDAREN.Logic
{

    [Obsolete("BrisanixLogicUnitFactoryに統合します.")]
    public class LogicUnitFactory
    {
    }
}
