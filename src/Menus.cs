// The expedition menus DMTeamManager.EMShowMenu opens.
public enum Menus { PivotalGear }
