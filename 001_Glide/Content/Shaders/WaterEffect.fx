// Placeholder: the parameters and technique the water surface sets.
texture gEnvTexture;
texture NormalTexture;
float4x4 gWorldXf;
float4x4 gWorldITXf;
float4x4 gWvpXf;
float4x4 gViewIXf;
float Alpha;
float gTimer;

technique Water { pass P0 { } }
