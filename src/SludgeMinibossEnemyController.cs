/*
 * Sludge variant flagged as a miniboss that loads its tuning from SludgeMinibossStats.
 */
using UnityEngine;

public class SludgeMinibossEnemyController : SludgeEnemyController {

    protected override bool IsMiniBoss { get { return true; } }
    protected override UnitStats CreateUnitStats(int level) {
        return new SludgeMinibossStats(level);
    }


}
