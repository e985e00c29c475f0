// Why the outpost menu was last opened, so it can rebuild that view.
public enum EMRefreshOption { getContracts, resupplyOptions, redeployOptions, deployOptions }
