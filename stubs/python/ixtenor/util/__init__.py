"""Stand-in for ixtenor.util: helpers shared by the framework."""
