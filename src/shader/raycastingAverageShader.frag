#version 120
// The mean voxel value along each pixel's ray, coloured by the transfer function. The front and
// back FBOs hold the ray's entry and exit in texture coordinates; alpha 0 where the cube is missed.
uniform sampler3D volume;
uniform sampler1D transfer;
uniform sampler2D front;
uniform sampler2D back;
uniform float dz;
uniform int maxrange;

void main()
{
    vec4 entry = texture2D(front, gl_TexCoord[0].xy);
    vec3 exit = texture2D(back, gl_TexCoord[0].xy).rgb;
    if (entry.a == 0.0)
        discard;
    float len = length(exit - entry.rgb);
    vec3 dir = len > 0.0 ? (exit - entry.rgb) / len : vec3(0.0);
    float sum = 0.0;
    int n = 0;
    for (int i = 0; i < maxrange && i * dz <= len; i++)
    {
        sum += texture3D(volume, entry.rgb + dir * (i * dz)).a;
        n++;
    }
    gl_FragColor = texture1D(transfer, sum / float(n));
}
